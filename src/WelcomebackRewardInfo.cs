/*
 * Serializable data-only types for welcome-back rewards: RewardInfo has a days value and ten
 * numbered reward fields, each paired with a _num field, and the outer class lists them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

[Serializable]
public class RewardInfo
{
  public int days;
  public int reward_1;
  public int reward_1_num;
  public int reward_2;
  public int reward_2_num;
  public int reward_3;
  public int reward_3_num;
  public int reward_4;
  public int reward_4_num;
  public int reward_5;
  public int reward_5_num;
  public int reward_6;
  public int reward_6_num;
  public int reward_7;
  public int reward_7_num;
  public int reward_8;
  public int reward_8_num;
  public int reward_9;
  public int reward_9_num;
  public int reward_10;
  public int reward_10_num;
}

[Serializable]
public class WelcomebackRewardInfo
{
  /// <summary>
  /// Entries carry their own days value; nothing here orders or checks them.
  /// </summary>
  public List<RewardInfo> rewardInfo;
  public int days_num;
  public int can_receive;
  public int remain_time;
}
