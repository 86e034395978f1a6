/*
 * Decides at startup whether the player must give a birth year and month for COPPA and accept the
 * privacy policy for GDPR. Initialize starts a country lookup and a get_gdpr server request, and
 * their callbacks set isCountryCheckCompleted and isGDPRCheckCompleted. CheckCoppaGDPR polls those
 * two flags in a coroutine, then runs CheckCoppa and CheckGDPR in that order before calling back.
 * The age is taken from the server's birth field, else from PlayerPrefs, else from a popup, and is
 * cached in PlayerPrefs. Policy acceptance is a PlayerPrefs flag under SavePPKey, and SyncToServer
 * uploads a player-entered birth date once per entry.
 */
using Dorteria.GDPR;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

public class CoppaGDPRChecker : Singleton<CoppaGDPRChecker>
{
	/// <summary>
	/// Set only when the age is unknown and coppa_policy is neither 0 nor 1, deferring the age
	/// popup; ShowReservedCoppaPopup clears it and shows that popup.
	/// </summary>
	private bool needToAgreeCoppaPolicy;

	/// <summary>
	/// Set only by the country lookup; the code "US" sets isUS instead, so it is never tested
	/// against the EU list.
	/// </summary>
	private bool isEU;

	private bool isUS;

	/// <summary>
	/// Pending upload flag: SaveCoppaYearMonth sets it, and SyncToServer consumes it so the same
	/// entry is sent once.
	/// </summary>
	private bool syncToServer;

	/// <summary>
	/// Whole years from CalcAge; stays 0 until SetUserAge runs.
	/// </summary>
	public int UserAge;

	/// <summary>
	/// Updated only through SetUserAge, so it stays false while no age is known.
	/// </summary>
	private bool isOver13;

	/// <summary>
	/// A stored value of 1 under this key means the policy was accepted, locally or automatically.
	/// </summary>
	public static readonly string SavePPKey = "PPAgree";

	[HideInInspector]
	public GDPR_Json gdprData;

	/// <summary>
	/// Computed by GetGDPRResult from the server's activate type; CheckGDPR skips the popup when it
	/// is false.
	/// </summary>
	private bool isNeedToShowGDPR;

	private bool isCountryCheckCompleted;

	private bool isGDPRCheckCompleted;

	protected CoppaGDPRChecker()
	{
	}

	public bool NeedToAgreeCoppaPolicy => needToAgreeCoppaPolicy;

	public bool IsGDPRTargetCountry()
	{
		// Dev builds treat every country as a target, so both popups can be exercised anywhere.
		if (Singleton<Version_TP>.Instance.isDevVersion)
		{
			return true;
		}
		return isEU;
	}

	public bool IsCoppaTargetCountry()
	{
		if (Singleton<Version_TP>.Instance.isDevVersion)
		{
			return true;
		}
		// COPPA handling applies to the US and to EU countries alike.
		return isEU || isUS;
	}

	public bool IsUS()
	{
		return isUS;
	}

	public bool IsEU()
	{
		return isEU;
	}

	public bool IsOver13 => isOver13;

	/// <summary>
	/// Must run before CheckCoppaGDPR, because only these two callbacks set the completion flags
	/// its coroutine waits on.
	/// </summary>
	public void Initialize()
	{
		UnityEngine.Debug.Log((object)"[COPPA] Initlize");
		Singleton<NetworkManager>.Instance.GetCountryCode(GetCountryCodeResult);
		GetGDPR().Subscribe(delegate(GDPR_ACTIVATE_TYPE activateType)
		{
			GetGDPRResult(activateType);
		}, delegate(System.Exception e)
		{
			GetGDPRResult(GDPR_ACTIVATE_TYPE.OFF);
		});
	}

	private bool IsNRU()
	{
		// Reports a new user when the stored CAUID is empty, "none" or "off"; any other value
		// counts as existing.
		string cAUID = Singleton<LocalDataManager>.Instance.GetCAUID();
		if (cAUID != string.Empty && cAUID != "none" && cAUID != "off")
		{
			return false;
		}
		return true;
	}

	private void GetCountryCodeResult(string code)
	{
		// A null or empty code leaves both region flags false but still marks the check complete.
		if (!string.IsNullOrEmpty(code))
		{
			if (code.Equals("US"))
			{
				isUS = true;
			}
			else if (GameConstant.listEUCountryCode.Contains(code))
			{
				isEU = true;
			}
		}
		UnityEngine.Debug.Log((object)"[COPPA] isCountryCheckCompleted");
		isCountryCheckCompleted = true;
	}

	private void GetGDPRResult(GDPR_ACTIVATE_TYPE activateType)
	{
		UnityEngine.Debug.Log((object)("[GDPR] GDPR_ACTIVATE_TYPE : " + activateType.ToString()));
		// OFF hides the popup. NRU_ONLY keeps it only for users IsNRU accepts and records that in
		// GameGlobalData.gdprNRU. ALL and any other value keep it shown.
		isNeedToShowGDPR = true;
		switch (activateType)
		{
		case GDPR_ACTIVATE_TYPE.OFF:
			isNeedToShowGDPR = false;
			break;
		case GDPR_ACTIVATE_TYPE.NRU_ONLY:
			if (IsNRU())
			{
				GameGlobalData.gdprNRU = true;
			}
			else
			{
				isNeedToShowGDPR = false;
			}
			break;
		}
		UnityEngine.Debug.Log((object)"[COPPA] isGDPRCheckCompleted");
		isGDPRCheckCompleted = true;
	}

	public void CheckCoppaGDPR(Action OnFinished)
	{
		UnityEngine.Debug.Log((object)"[COPPA] CheckCoppaGDPR");
		// The nesting fixes the order: wait for both server checks, then COPPA, then GDPR, then
		// the caller's callback.
		StartCoroutine(waitForServerCheck(delegate
		{
			CheckCoppa(delegate
			{
				CheckGDPR(delegate
				{
					OnFinished();
				});
			});
		}));
	}

	public void ShowReservedCoppaPopup(Action OnFinished)
	{
		// This is the deferred age popup. After the player confirms, the GDPR step still runs
		// before OnFinished.
		needToAgreeCoppaPolicy = false;
		PopupSingleton<CoppaPopup2>.Instance.ShowPopup(delegate
		{
			CheckGDPR(delegate
			{
				OnFinished();
			});
		});
	}

	private IEnumerator waitForServerCheck(Action OnCheckCompleted)
	{
		// Re-checks once per frame and logs both flags each time until both are true.
		while (!isCountryCheckCompleted || !isGDPRCheckCompleted)
		{
			UnityEngine.Debug.Log((object)("isCountryCheckCompleted " + isCountryCheckCompleted));
			UnityEngine.Debug.Log((object)("isGDPRCheckCompleted " + isGDPRCheckCompleted));
			yield return null;
		}
		UnityEngine.Debug.Log((object)"[COPPA] waitForServerCheck COMPLETE");
		OnCheckCompleted();
	}

	private void CheckCoppa(Action OnFinishCoppa)
	{
		UnityEngine.Debug.Log((object)("[COPPA] CheckCoppa : " + gdprData.coppa_policy));
		// Policy 0 or a non-target country skips the age check. Otherwise an unknown age with
		// policy 1 shows the popup now, and any other policy defers it through
		// needToAgreeCoppaPolicy.
		if (gdprData.coppa_policy == 0)
		{
			OnFinishCoppa();
		}
		else if (!IsCoppaTargetCountry())
		{
			OnFinishCoppa();
		}
		else
		{
			int num = -1;
			// The server value comes first; GetCoppaAgeFromServer also writes it to PlayerPrefs,
			// so the device fallback finds it later.
			num = GetCoppaAgeFromServer();
			UnityEngine.Debug.Log((object)("[COPPA] Server AGE  : " + num));
			if (num == -1)
			{
				num = GetCoppaAgeFromDevice();
				UnityEngine.Debug.Log((object)("[COPPA] Device AGE  : " + num));
			}
			if (num == -1)
			{
				if (gdprData.coppa_policy == 1)
				{
					PopupSingleton<CoppaPopup2>.Instance.ShowPopup(OnFinishCoppa);
				}
				else
				{
					UnityEngine.Debug.Log((object)"Coppa Target - before AD");
					needToAgreeCoppaPolicy = true;
					OnFinishCoppa();
				}
			}
			else
			{
				SetUserAge(num);
				OnFinishCoppa();
			}
		}
	}

	private void SetUserAge(int age)
	{
		UserAge = age;
		isOver13 = (UserAge >= 13);
	}

	private int GetCoppaAgeFromDevice()
	{
		// Either key missing yields -1 through CalcAge.
		int @int = PlayerPrefs.GetInt("COPPA_YEAR", -1);
		int int2 = PlayerPrefs.GetInt("COPPA_MONTH", -1);
		return CalcAge(@int, int2);
	}

	private int GetCoppaAgeFromServer()
	{
		if (gdprData == null)
		{
			return -1;
		}
		if (string.IsNullOrEmpty(gdprData.coppa_birth))
		{
			return -1;
		}
		// Expects "year,month", for example "2005,7" giving 2005 and 7. Any other field count or a
		// non-numeric part returns -1.
		string[] array = gdprData.coppa_birth.Split(',');
		if (array.Length != 2)
		{
			return -1;
		}
		int result = -1;
		int result2 = -1;
		if (!int.TryParse(array[0], out result))
		{
			return -1;
		}
		if (!int.TryParse(array[1], out result2))
		{
			return -1;
		}
		SetCoppaAgeToDevice(result, result2);
		return CalcAge(result, result2);
	}

	public void SaveCoppaYearMonth(int year, int month)
	{
		// Called from the popup's OK button. It stores locally, marks the value for upload and
		// updates the age at once.
		SetCoppaAgeToDevice(year, month);
		syncToServer = true;
		int age = CalcAge(year, month);
		SetUserAge(age);
	}

	public void SyncToServer()
	{
		if (syncToServer)
		{
			syncToServer = false;
			// Sends the values saved in PlayerPrefs, not fields, so it uploads whatever
			// SetCoppaAgeToDevice wrote last.
			int @int = PlayerPrefs.GetInt("COPPA_YEAR", -1);
			int int2 = PlayerPrefs.GetInt("COPPA_MONTH", -1);
			Singleton<NetworkManager>.Instance.SendSetCoppa(@int, int2, OnResultSendSetCoppa);
		}
	}

	public void SetCoppaAgeToDevice(int year, int month)
	{
		PlayerPrefs.SetInt("COPPA_YEAR", year);
		PlayerPrefs.SetInt("COPPA_MONTH", month);
	}

	private void OnResultSendSetCoppa(bool result)
	{
		UnityEngine.Debug.Log((object)("SendCoppa - " + result));
	}

	private int CalcAge(int year, int month)
	{
		if (year == -1 || month == -1)
		{
			return -1;
		}
		// Compares the first day of the birth month with the first day of the current month, so
		// the day within the month is ignored. Example: 2010-03 against 2023-03 spans 4748 days;
		// 4748/365 is about 13.008, which floors to 13. Against 2023-02 the result is 12.
		DateTime d = new DateTime(year, month, 1);
		DateTime now = DateTime.Now;
		DateTime d2 = new DateTime(now.Year, DateTime.Now.Month, 1);
		double totalDays = (d2 - d).TotalDays;
		int num = (int)Math.Floor(totalDays / 365.0);
		UnityEngine.Debug.Log((object)("[COPPA] Age : " + num));
		return num;
	}

	private void CheckGDPR(Action OnGDPRFinished)
	{
		UnityEngine.Debug.Log((object)"[COPPA] CheckGDPR");
		// The checks run in order: accepted earlier, offline, disabled by the server, outside the
		// target region (auto-accepted and saved), and otherwise the popup. Being offline finishes
		// without saving, so the check repeats on a later launch.
		if (CheckAcceptPP_Local())
		{
			UnityEngine.Debug.Log((object)"CheckAcceptPP_Local : verfited");
			OnGDPRFinished();
		}
		else if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			UnityEngine.Debug.Log((object)"NotReachable : verified");
			OnGDPRFinished();
		}
		else if (!isNeedToShowGDPR)
		{
			OnGDPRFinished();
		}
		else if (!IsGDPRTargetCountry())
		{
			UnityEngine.Debug.Log((object)"Is not EU : veritied");
			SaveAcceptPP();
			OnGDPRFinished();
		}
		else
		{
			UnityEngine.Debug.Log((object)"Is  EU : veritied");
			PopupSingleton<GDPR_Popup>.Instance.ShowPopup(OnGDPRFinished);
		}
	}

	public void SaveAcceptPP()
	{
		PlayerPrefs.SetInt(SavePPKey, 1);
		// Also flags the acceptance for upload through GameGlobalData.
		GameGlobalData.UploadGDPR = true;
		GameGlobalData.uploadGDPR_Status = GDPR_STATUS.ACCEPTED;
	}

	private bool CheckAcceptPP_Local()
	{
		return PlayerPrefs.GetInt(SavePPKey, 0) == 1;
	}

	private UniRx.IObservable<GDPR_ACTIVATE_TYPE> GetGDPR()
	{
		return Observable.Create(delegate(UniRx.IObserver<GDPR_ACTIVATE_TYPE> observer)
		{
			// Builds a get_gdpr command with the CAUID, device id, store market and app version.
			// Each callback emits exactly one activate type and then completes.
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("cmd", "get_gdpr");
			jSONObject.AddField("id", 0);
			JSONObject jSONObject2 = new JSONObject();
			jSONObject2.SetCAUID();
			jSONObject2.AddField("deviceID", SystemInfo.deviceUniqueIdentifier);
			string str = string.Empty;
			if (Singleton<Version_TP>.Instance.isAmazon)
			{
				str = "amazon";
			}
			else
			{
				str = "android";
			}
			// str is always "amazon" or "android" here, so storeMarket is always sent.
			if (!string.IsNullOrEmpty(str))
			{
				jSONObject2.AddField("storeMarket", str);
			}
			if (!string.IsNullOrEmpty(Singleton<Version_TP>.Instance.versionString))
			{
				jSONObject2.AddField("appVersion", Singleton<Version_TP>.Instance.versionString);
			}
			jSONObject.AddField("params", jSONObject2);
			Singleton<NetworkManager>.Instance.Request(jSONObject, 2f).Subscribe(delegate(JSONObject result)
			{
				UnityEngine.Debug.Log((object)"GetGDPR Request SUCCESS");
				if (result.HasSuccess())
				{
					// A successful reply that cannot be parsed keeps the default ALL.
					GDPR_ACTIVATE_TYPE value = GDPR_ACTIVATE_TYPE.ALL;
					if (result != null && result.list != null && result.list[0] != null)
					{
						gdprData = JsonUtility.FromJson<GDPR_Json>(result.list[0].ToString());
						if (gdprData != null)
						{
							UnityEngine.Debug.Log((object)(" gdprData.gdpr_status : " + gdprData.gdpr_status));
							// A gdpr_policy of 0 defers to gdpr_dorteria.status (0 OFF, 1
							// NRU_ONLY, 2 ALL). Otherwise policy 1 is NRU_ONLY, 2 is ALL and 3 is
							// OFF, and any unmatched value keeps ALL.
							if (gdprData.gdpr_policy == 0)
							{
								if (gdprData.gdpr_dorteria != null)
								{
									switch (gdprData.gdpr_dorteria.status)
									{
									case 0:
										value = GDPR_ACTIVATE_TYPE.OFF;
										break;
									case 1:
										value = GDPR_ACTIVATE_TYPE.NRU_ONLY;
										break;
									case 2:
										value = GDPR_ACTIVATE_TYPE.ALL;
										break;
									}
								}
							}
							else
							{
								switch (gdprData.gdpr_policy)
								{
								case 1:
									value = GDPR_ACTIVATE_TYPE.NRU_ONLY;
									break;
								case 2:
									value = GDPR_ACTIVATE_TYPE.ALL;
									break;
								case 3:
									value = GDPR_ACTIVATE_TYPE.OFF;
									break;
								}
							}
						}
					}
					observer.OnNext(value);
				}
				else
				{
					UnityEngine.Debug.Log((object)"GetGDPR Request NOT SUCCESS");
					// A reply without success maps to OFF rather than ALL.
					observer.OnNext(GDPR_ACTIVATE_TYPE.OFF);
				}
				observer.OnCompleted();
			}, delegate(Exception e)
			{
				UnityEngine.Debug.Log((object)"GetGDPR Request ERROR");
				UnityEngine.Debug.LogError((object)e.Message);
				UnityEngine.Debug.Log((object)("[GDPR] Activate (Error): " + GDPR_ACTIVATE_TYPE.OFF));
				observer.OnNext(GDPR_ACTIVATE_TYPE.OFF);
				observer.OnCompleted();
			});
			// The disposable is empty, so unsubscribing does not cancel the request already sent.
			return Disposable.Create(delegate
			{
			});
		});
	}

	public void DestroyPopups()
	{
	}
}
