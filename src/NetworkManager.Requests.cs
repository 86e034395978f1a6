using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Linq;
using BestHTTP;

using static Network;

using UniRx;

// Json
// ※ NetworkManager.cs ########################################

#region class-UserInfo


[Serializable]
public class UserInfo_Jons
{
	public string ca_uid 		= "none";			// 사용자의 ca 고유 코드
	public string fb_uid;							// facebook 고유 uid
	public int game_level;							// 사용자의 현재 레벨
	public int game_level_tbox;                     // 사용자의 현재 Tiny Box 레벨

    public int star_point;							// 시도 횟수
	public int gold_star_point;						//  Gold   스타 개수
	public int crystal_star_point;					// Crystal 스타 개수
	public int life;								// 현재 하트 개수
	public int coin;								// 사용자의 현재 코인 개수
	public int league_honor_point;					// 사용자의 현재 명예 점수
	public int leagueRank;							//  사용자의 현재 리그 등수
	public int league_type = -1;					// 사용자의 현재 리그 타입( -1 : 리그 시작안함, 1~9: 리그 시작, 10  리그 끝)
	public string fb_imgsrc;						// facebook 에서 불러온 사용자 이미지
	public string fname;							// facebook 에서 불러온 사용자 이름
	public string name;								// 서버에서 부여한 이름
	public int life_remain_time;					// 다음 하트까지 남은 시간(초)
	public int life_once_received;					// life 를 한번에 받을 수 있는 개수
	public List<MyItem_Json> myItemList;			// 사용자 아이템 리스트
	public int pay_count;							// 결제 횟수		: (참고) 결제가 없으면 0인데 null 로 옴
	public int pay_price;							// 결제 금액		: (참고) 결제가 없으면 0인데 null 로 옴	
	public int is_new;								// 신규/기존 체크
	public int reg_since_ago;						// 가입후 흐른 시간
	public int last_pay_since_ago;					// 마지막 결제 시간
	public int last_login_since_ago;				// 마지막 로그인 시간
	public string reg_date;							// 가입 일시 :  "reg_date": "2014-06-25T05:23:51.234Z",
	public int first_fail_level;					// 첫번째 실패 레벨. 실패 하지 않은 경우 0임 	: (참고) 실패 없으면 0인데 null 로 옴
	public int first_pay_level;						// 첫번째 결제 레벨. 결제 하지 않은 경우 0임	: (참고) 결제 없으면 0인데 null 로 옴
	public int first_login_level;					// (참고) 로그인 없으면 0인데 null 로 옴
	public int connect_count;						// 게임 접속 횟수(인원 수 아님): (참고) 없으면 0인데 null 로 옴
	public int game_success_count;					// 게임 성공 횟수 : (참고) 없으면 0인데 null 로 옴
	public int game_fail_count;						// 게임 실패 횟수 : (참고) 없으면 0인데 null 로 옴
	public int game_again_count;					// 이어하기 - 하트(또는 Next)를 넘어간 횟수
	public int game_again_success_count;			// 이어하기 - 점수를 얻어서 이어한 횟수
	public int game_again_fail_count;				// 이어하기 - 점수를 얻지 못하고 하트를 넘어간 횟수
	public int total_play;							// (참고) 누적 플레이. ph3 에서 추가됨 : (참고) 없으면 0인데 null 로 옴
	public int move_once_received;					// 사용자가 광고시청후 얻는 무브 수
	public string vip_grade;

	// VIP 등급이 있는지 알려준다.
	public bool IsVIP()
	{
		// The literal text "null" and an empty string are treated like a missing grade. Any other
		// value must be a whole number, since int.Parse throws otherwise. "0" or a negative grade
		// means no VIP, while "3" means VIP.
		if (vip_grade == null || vip_grade == "null" || vip_grade == string.Empty)
			return false;

		if (int.Parse(vip_grade) > 0)
			return true;

		return false;
	}
}



[Serializable]
public class MyItem_Json
{
	public int iid;			// 아이템 id
	public int item_cnt;	// 보유 개수
}

[Serializable]
public class ItemList_Json
{
	public int iid;				// 아이템 id
	public int item_type;		// 아이템 종류 100번대는 코인으로 구입한 것이다
	public string name;			// item name
	public string item_desc;	// 아이템 설명
	public int unlock_level;	// 아이템 사용 가능 레벨, -1 항목 사용으로 다른 아이템이 해금되는 경우
	public int bundle_1_cnt;	// 번들1 개수
	public int bundle_1_price;	// 번들1 가격
    public int bundle_1_saleRate; // 번들1 할인율 표시
	public int bundle_2_cnt;	// 번들2 개수
	public int bundle_2_price;	// 번들2 가격
    public int bundle_2_sale_rate;	// 번들2 할인율 표시
	public int bundle_3_cnt;	// 번들3 개수
	public int bundle_3_price;	// 번들3 가격
    public int bundle_3_sale_rate;	// 번들3 할인율 표시
	public int time_limit;		// 시간 제한이 있는 아이템의 만료 시간(초)
}

[Serializable]
public class CoinList_Json
{
	public int cid;					// 코드
	public string name;				// 코인 이름
	public int coin;				// 얻게 될 coin
	public int price;				// 금액
	public int tag;					// 뱃지 표시
	public int sale_rate;			// 할인률 표시
	public int life_time;
}

[Serializable]
public class CoinSaleList_Json
{
	public int cid;					// 코드
	public string name;				// 코인 이름
    public int coin;				// 얻게 될 후 기본 코인
    public int ori_coin;            // 원래 코인.
    public int price;				// 금액
	public int tag;					// 뱃지 표시 : 1 - BEST, 2 - SALE, 3 - DOUBLE, 4 - NEW
	public string sale_text;        // 표기해줄 text.
}

[Serializable]
public class CoinSaleInfo_Json
{
	public string subject_text;		// 상단의 경고문구
	public string cont_imgsrc;      // 이 정보를 팝업을 띄워야할지를 결정해준다. null && ""         : 팝업 띄우지 말것
	public string content_text;     // 컨텐츠 텍스트
	public string content_value;    // 컨텐츠 밸류.
    public string btn_text;         // 버튼 텍스트.
    public int remain_time;         // 핫딜 남은 시간.
}

[Serializable]
public class LifList_json
{
	public int iid;			// 코드
	public int life_cnt;	// 구매한 하트
	public int price;		// 금액
}

[Serializable]
public class MessageInfo_Json
{
	//	메시지 타입 : 송신자 타입, 메시지 서브타입
	//		누구로부터			종류			부가 내용
	//		- 사용자				1 Q(문의)		- 친구 요청
	//		- 운영자				2 A(답변)		- 선물함. 별도의 type 을 함께 보냄

    public int mid;						// 메시지 ID
    public int message_type;			// 하트 요청(11), 바구니 요청(12), 일반친구요청(13),
    // 결재요청(14), 어웨이크(15), 선물함(30)
    // 하트 보내기(60), 바구니 보내기(61), 일반친구 수락(62), 결재보내기(63), 어웨이크(64)
    public int message_form;			// 0은 자체 메시지로 보던명 되고, 1은 facebook 메시지를 보여준다. 

    public string sender;				// 메시지 보낸사람(작성자) 이름
    public string fb_uid;
    public string name;
    public string fname;				// 사용자 이름
    public string sender_cid;			// 보낸사람 클랜id
    public string sender_c_name;		// 클랜 이름
    public string sender_c_emblem;		// 클랜 엠블렘
    public string reg_date;				// 등록일시

}

[Serializable]
public class OptionInfo_List
{
	public int oid;
	public string option_id;
	public string option_value;
}

[Serializable]
public class GameOptionInfo_List
{
	public int oid;
	public string option_id;
	public string option_value;
}

[Serializable]
public class HintInfo_Json
{
    public int min_level;
    public int max_level;
    public string hint_order;
    public int hid;
}

[Serializable]
public class TutorialInfo_Json
{
	public int location;			// 튜토리얼 진행되는 위치.
	public int gid;				    // 튜토리얼 도는 순서.
	public int order;				// 튜토리얼 출력 순서
	public string text_key;			// 출력할 문자열 키 값.
    public string text_location;    // 출력할 글상자 위치.
	public string coordination;		// 아이템 위치.
	public string move_position;	// 블록 옮기는 위치.
	public string start_block_point;// 블록 선택 하라는 위치.
	public int arrow_index;			// 화살표 인덱스
	public int character_index;		// 캐릭터 인덱스
	public int is_action;			// 캐릭터 액션여부.
	public int item_index;			// 아이템 사용 인덱스.
	public string boomerang_coord;	//부메랑을 사용할때 target이 되는 블록의 좌표.
	public int tile_mode;			// 튜토리얼에서 tile_mode
}

[Serializable]
public class ToolTipInfo_Json
{
	public int tid;					// 툴팁 번호
	public int type;				// 툴팁 type
	public string target_level;
	public int more_level;
	public int less_level;
}
#endregion class-UserInfo


#region class-GameInfo

[Serializable]
public class GameRankList
{
	public int gid;
	public List<GameRank_Json> ranking;

	//------------------------------------------------------------ 
	// 랭킹 데이터가 있는지 알려준다. 
	public bool IsRankingDataExist()
	{
		// A null list and an empty list both count as no ranking data.
		if (ranking == null || ranking.Count == 0)
			return false;

		return true;
	}
}

/// <summary>
/// Entries are identified by ca_uid and ordered by rank, ascending.
/// </summary>
[Serializable]
public class GameRank_Json : IEquatable<GameRank_Json>, IComparable<GameRank_Json>
{
	public int rank;
	public string ca_uid;				// 사용자의 ca 고유 코드
	public string fb_uid;				// facebook 고유 uid
	public string best_score;			// 최고 점수
	public int star_point;              // 시도 횟수
    public int nBestScore;

	// 동일 아이템 체크
	public bool Equals(GameRank_Json rank)
	{
		// If parameter is null, return false.
		if (object.ReferenceEquals(rank, null))
		{
			return false;
		}

		// Optimization for a common success case.
		GameRank_Json item = rank as GameRank_Json;
		if (object.ReferenceEquals(item, null))
		{
			return false;
		}


		// Return true if the fields match.
		return this.ca_uid == item.ca_uid;
	}

	// 랭킹 순으로 정렬 하기
	public int CompareTo(GameRank_Json rank)
	{
		// A null entry sorts before any real one. Ranks 3, 1, 2 sort to 1, 2, 3.
		if (object.ReferenceEquals(rank, null)) return 1;

		return this.rank.CompareTo(rank.rank);
	}

}



[Serializable]
public class GameInfoBase_Json
{
	public int gid;						// 게임아이디
	public string block_data;			// 배치 블락
	public string tile_data;			// 타일
	public string drop_rate;			// 드랍
	public string block_data_add;		// 잠식 블럭
	public string collect_data;			// 회수 블럭
	public string fence_data;			// 회전금지
	public string tile_collect;			// 타일 회수
	public string middle_data;			// middle block
	public int bringdown_count;				// 블락 떨어뜨리기 횟수
	public int game_mode;               // 게임모드
}

[Serializable]
public class GameInfo_Json : GameInfoBase_Json
{
	public string random_data;			// 턴마다 나올 블럭
	public int star_point_1;			// 1 스타
	public int star_point_2;			// 2 스타
	public int star_point_3;			// 3 스타
	public int moves;					// moves
	public int moves_crystal;			// moves, 크리스탈
	public bool is_drop;				// 2016. 1.21 추가. 블락 떨어뜨리기 여부
}


[Serializable]
public class SubGameInfo_Json : GameInfoBase_Json
{
	public int order;					// order
	public bool is_drop;				// 2016. 1.21 추가. 블락 떨어뜨리기 여부
}


[Serializable]
public class tBoxGameInfo_Json : GameInfoBase_Json
{
	public string random_data;			// 턴마다 나올 블럭
	public int star_point;				// 기준 스타
	public int moves;					// moves
	public bool is_drop;				// 2016. 1.21 추가. 블락 떨어뜨리기 여부
}

[Serializable]
public class tBoxSubGameInfo_Json : GameInfoBase_Json
{
	public int order;					// order
	public bool is_drop;				// 2016. 1.21 추가. 블락 떨어뜨리기 여부
}

[Serializable]
public class QuestBasicInfo_Json
{
	public float newQuestRemainTime;				// 새로운 퀘스트 받을 때까지 남은 시간
	public int quest_status_code;					// 새로운 퀘스트 부여 사유발생 코드
	public string quest_status_message;				// 새로운 퀘스트 부여 사유
	public int ad_available_cnt;					// 퀘스트 초기화 광고 보기 가능 횟수
	public string no_more_quest;					// "0": 새로운 퀘스트 받을 수 있음, "1": 더이상 새로운 퀘스트 대기중
	public int quest_cancel_able_cnt;				// 퀘스트 박스를 사용하여 취소할 수 잇는 횟수
}

[Serializable]
public class QuestExtraInfo_Json
{
	public int extraGoalNum;                        // 퀘스트 박스로 받게될 요청량 
	public int extraGoalProcess;                    // 퀘스트 박스로 인해 현재 달성하지 못한 요청량
}
[Serializable]
public class NewQuest_Json
{
	public string qid;					// 퀘스트 ID
	public string q_name;				// 퀘스트 목표
	public string q_script;				// 퀘스트 단계 메시지
	public int q_order;					// 목표 순번
	public int q_type;					// 목표 종류
	public int q_goal;					// 목표 
	public int q_goal_num;				// 목표 횟수(=목표 개수X목표 디테일)
	public int process_value;			// 진행 사항		
	public int q_limit_level_s;			// 배분 레벨_s
	public int q_limit_level_e;			// 배분 레벨_e
	public int q_activation;			// 퀘스트 활성화
	public int q_reward_1;				// 보상 
	public int q_reward_1_num;			// 보상 개수
}

//퀘스트 정보 JSON
[Serializable]
public class QuestInfo_Json
{
	public string qid;					// 퀘스트 ID
	public string q_name;				// 퀘스트 목표
	public string q_script;				// 퀘스트 단계 메시지
	public int q_order;					// 목표 순번
	public int q_type;					// 목표 종류
	public int q_goal;					// 목표 
	public int q_goal_num;				// 목표 횟수(=목표 개수X목표 디테일)
	public int process_value;			// 진행 사항		
	public int q_limit_level_s;			// 배분 레벨_s
	public int q_limit_level_e;			// 배분 레벨_e
	public int q_activation;			// 퀘스트 활성화
	public int q_reward_1;				// 보상 
	public int q_reward_1_num;			// 보상 개수
	public int q_cancelable;			// 퀘스트 박스 사용하여 취소 가능 여부. 0: 취소 불가능, 1: 취소 가능
}
#endregion class-GameInfo


#region class-Popup

[Serializable]
public class OneClearStepReward_Json
{
	public int step;                    // 구입한 스탭.
	public string reward_ids;           // 획득할 아이템 ID.
	public string reward_values;        // 각 아이템별 보상 갯수.
}

[Serializable]
public class OneClearRewardInfo_Json
{
	public List<OneClearStepReward_Json> oneClearRewardInfo;
}


[Serializable]
public class LeagueRewardInfo_Json
{
	public int league_type;         // 리그 타입
	public int rank;				// 이번주 순위
	public int reward_1;            // 보상1 종류
	public int reward_1_num;		// 보상1 개수
	public int reward_2;            // 보상2 종류
	public int reward_2_num;		// 보상2 개수
}

[Serializable]
public class LeagueHonorInfo_Json
{
	public int clear_type;			// 클리어타입
	public int honor_point;			// 명예획득점수
}

[Serializable]
public class LeagueResultInfo_Json
{
	public int league_type;			// 리그타입
	public int rank_s;          		// 등급
	public int rank_e;				// 순위

	public int league_result;		// 예상 상승 점수
}

[Serializable]
public class LeaguInfo_Json
{
	public int join_league;         // 리그 모드를 들어감.
}

[Serializable]
public class PackageList_Json
{
	public int pid;                 // 패키지 ID
	public int package_type;        // 패키지 타입: 1-이벤트 패키지(Bundle), 2-인기 패키지(Best bundle), 3-리미티드 패키지(Limited bundle), 4-등급별 상품 (Beginner, Steel, Bronze, Silver, Gold, Platinum, Diamond, Master, Grandmaster)
	public string name;				// 패키지 이름. 표기 및 관리를 위한 패키지 이름
	public int coin;				// 사용자가 획득할 하트 코인. 
	public int price;               // 패키지 상품 가격
	public int unlock_level;        // 패키지 상품이 활성화되는 게임 레벨
	public int reg_since_ago;       // 사용자가 가입한 이후 넘어간 시간 분단위(13:00 -> 13:20 : 20, 1일 넘어감: 1200)
	public int unlimit_life_time;   // 패키지를 통해 획득할 하트 무제한 사용 시간(초단위)
	public int bundle_1_id;         // 패키기 안 Bundle 1 아이템 ID(하트 아이디는 Master Data의 아이템 목록에서 찾아봐야함. 0_하트: 1001)
	public int bundle_1_cnt;        // 패키지 안 Bundle 1 아이템 개수
	public int bundle_2_id;         // 패키기 안 Bundle 2 아이템 ID(하트 아이디는 Master Data의 아이템 목록에서 찾아봐야함. 0_하트: 1, 또는 1001, 1_전구: 1002)
	public int bundle_2_cnt;        // 패키지 안 Bundle 2 아이템 개수
	public int bundle_3_id;         // 패키기 안 Bundle 3 아이템 ID(하트 아이디는 Master Data의 아이템 목록에서 찾아봐야함. 0_하트: 1, 또는 1001, 1_전구: 2, 또는 1002, 2_이동: 1003)
	public int bundle_3_cnt;        // 패키지 안 Bundle 3 아이템 개수
	public int bundle_4_id;         // 패키기 안 Bundle 4 아이템 ID(하트 아이디는 Master Data의 아이템 목록에서 찾아봐야함. 0_하트: 1, 또는 1001, 1_전구: 3, 또는 1002, 2_이동: 1003, 3_마술: 1004)
	public int bundle_4_cnt;        // 패키지 안 Bundle 4 아이템 개수
	public int bundle_5_id;         // 패키기 안 Bundle 5 아이템 ID(하트 아이디는 Master Data의 아이템 목록에서 찾아봐야함. 0_하트: 1, 또는 1001, 1_전구: 4, 또는 1002, 2_이동: 1003, 3_마술: 1004, 4_부메랑: 1005)
	public int bundle_5_cnt;		// 패키지 안 Bundle 5 아이템 개수
	public int bundle_6_id;
	public int bundle_6_cnt;
	public int bundle_7_id;
	public int bundle_7_cnt;
	public int bundle_8_id;
	public int bundle_8_cnt;

    public int discountrate_tag;    // 태그 뱃지(1: BEST, 2: SALE, 3: 측정불가, 4: NEW, 5: 측정불가, 6: 측정불가, 7: 측정불가)
    public string target_group_name;    // 노출 또는 구매 대상 그러두 이름
}

[Serializable]
public class MothersEventInfo_Json
{
	public string pack_flag;					// 이 데이터가 Null PackFlag인지, Event flag인지 AdSaleFlag인지
	public int pack_quit_remain_time;

	public int pack_remain_time;
}

//OneClearInfo
[Serializable]
public class OneClearInfo_Json
{
	public int oneClearStep;					// 원클리어 이벤트 진행 기간
	public int oneClearReainTime;				// 원클리어 남은 시간
}

[Serializable]
public class NoticeInfo_Json
{
	public int nid;
	public int is_activate;
	public int is_force;				// 강제 노출유무
	public int reward_1;				// 게임길드 선물 종류
	public int reward_1_num;			// 게임길드 선물 개수
	public int reward_2;				// 게임길드 선물 종류
	public int reward_2_num;			// 게임길드 선물 개수
	public int reward_3;				// 게임길드 선물 종류
	public int reward_3_num;			// 게임길드 선물 개수
	public int remain_time;             // 남은 시간

	public string top_title;            // 상단 탑타이틀
	public string desc_title;           // 중앙 타이틀
	public string desc;                 // 내용
	public string desc_img_src;         // 이미지 소스 없으면 NULL
}

[Serializable]
public class JsonOneClearStatus
{
	public bool available;              //가능? 
	public int step;                    // 구입 수
	public int oneClearReainTime;       // 이벤트 남은 시간  
}

[Serializable]
public class JsonOneClearResult
{
	public int code;
	public JsonOneClearStatus ev_oneclear_result;
}
#endregion class-Popup


#region class-ResultObj

[Serializable]
public class ResultObj
{
	// 오늘 받은 infinity event type를 확인하기 위해서 배열이 넘어옴
	public string appevent_daily_status;				// 유저가 받을 수 있는 이벤트 타입 (string "_" 으로 연결함)
	public string user_group;

	public UserInfo_Jons						userInfo;		// 사용자 정보
	public List<MyItem_Json>					myItemList;		// 내가 보유한 아이템 리스트
	public List<ItemList_Json>					itemList;		// 아이템 리스트
	public List<CoinList_Json>					coinList;		// 동전 리스트
	public List<LifList_json>					lifeList;		// 하트 파는 리스트
	public List<UserInfo_Jons>					friendsList;	// 내가 보유한 친구의 요청 리스트 클랜 데이터 포함
	public List<MessageInfo_Json>				messageInfo;	// 클랜 메시지 리스트
	public List<OptionInfo_List>				optionList;		// option 정보를 가져온다
	public List<GameOptionInfo_List>			gameOptionList;	// game option 정보를 가져온다.
	public List<HintInfo_Json>					hintorderList;	// 힌트 출력
	public List<TutorialInfo_Json>				tutorialList;	// 튜토리얼 출력
	public List<ToolTipInfo_Json>				tooltipList;	// 툴팁 출력
	public List<GameInfo_Json>					gameRankList;	// 게임 불러오기
	public List<SubGameInfo_Json>				subGameList;	// 다음 게임 불러오기
	public List<QuestInfo_Json>					questProcessList;	//현재 퀘스트 현황
	public QuestExtraInfo_Json					questExtraInfo;
	public QuestBasicInfo_Json					questBasicInfo;
	public List<LeagueRewardInfo_Json>			leagueRewardInfo; //리그 보상(랭킹) 정보
	public List<LeagueHonorInfo_Json>			leagueHonorPointInfo;
	public List<LeagueResultInfo_Json>			leagueResultInfo; //리그확률 정보
	public LeaguInfo_Json						leagueInfo; // 리그 모드 입성 정보.

	public List<PackageList_Json>				packageList; //패키지 정보

	public List<PackageList_Json>				ev_labor_expose_list;	// 초보자 패키지 노출용.
	public List<EventSalePurchasedInfo>			ev_labor_purchase_list; // 초보자 패키지 구매내역용
	public EventSaleExposeInfo					ev_labor_expose_info;                       // eventsaleexposeinfo 노출용. 
	public OneClearInfo_Json					oneClearInfo;
	public List<OneClearStepReward_Json>		oneClearRewardInfo;
	public List<NoticeInfo_Json>				notice;
	
	public List<ADList_Json>					ADList;				//광고정보
	public List<AdReward_Json>					ADRewardList;		//광고보상정보
	public List<AdRewardTable_Json>				adRewardTable;  
    
    public List<PopupList_Json>                 popupList;  
	public List<CoinSaleList_Json>				coinSaleList;		// 코인 도매상 정보 
	public CoinSaleInfo_Json					coinSaleInfo;

	public List<tBoxGameInfo_Json>				tboxGameRankList;	// tiny 게임 불러오기
	public List<tBoxSubGameInfo_Json>			subTboxGameList;	// 다음 tiny 게임 불러오기

	public List<TreasureRewardsInfo>			tboxRewardList;

	public JoiceHappyInfo						joyce_happiness;
	public List<ToyListInfo>					toyList;
	public List<TutorialFlag>					logTutorial;
    public ShopList                             shopInfo;
    public Network.contents.Respnse_Welcomeback welcomeback;

	public int									tboxRemainTime;             // Tiny Box 서버 레벨 타임

	public int ad_life_available_cnt;
	public int ad_game_fail_available_cnt;
	public int ad_coin_available_cnt;
	public int ad_game_play_available_cnt;
	public int ad_game_quit_available_cnt;

	public int ad_honor_double_available_cnt;
	public int tboxID; //tiny box 가능한 아이디들.

	public int ad_game_fail_tbox_available_cnt;
    public int ad_game_booster_available_cnt;

	public int receiveHWShareReward;

    public List<HardLevelInfo> hardLevelList;

	public OptimoveExposeInfo                   ev_optimove_expose_info;    // 9. 2. 2차요청 광고용 이벤트.
	public List<PackageList_Json>               ev_optimove_expose_list; // 9. 2. 2차요청 광고이벤트 JSON 리스트로 받도록 수정  
}

[Serializable]
public class ItemMessage
{
	public bool success;
	public List<MessageInfo_Json> result;
	public int id;
}

[Serializable]
public class MessageResultObj
{
	public List<MessageInfo_Json>					messageInfo;			// 클랜 메시지 리스트
}

[Serializable]
public class CoinSaleResult_Json
{
	public List<CoinSaleList_Json> coinSaleList;			// 코인 도매상 정보 
	public CoinSaleInfo_Json coinSaleInfo;
}	

[Serializable]
public class QuestResult_Json
{
	public List<QuestInfo_Json> questProcessInfo;	//현재 퀘스트 현황
	public QuestBasicInfo_Json questBasicInfo;
	public QuestExtraInfo_Json questExtraInfo;
}

[Serializable]
public class ExtraQuestResult_Json
{
	public int q_box_id;
	public int q_box_probability;
	public int q_box_reward_1;
	public int q_box_reward_1_num;
	public int q_box_reward_2;
	public int q_box_reward_2_num;
	public int q_box_reward_3;
	public int q_box_reward_4_num;
}
#endregion class-ResultObj

#region class-GameStart

[Serializable]
public class GameStart_Json
{
	public bool success;
	public int except_point;							// 길드 포인트.
	public GameInfo_Json gameInfo;						// 불러온 게임 정보
	public int move_handle;								// 해당 레벨에서 받을 수 있는 콤보 횟수.(갯수에 따라 달라짐) 0번이면 받을 수 없는 것임.
}

[Serializable]
public class GameStartChamp_Json
{
	public bool success;
	public GameStart_Json result;
}


#endregion class-GameStart

#region class-GameStart_tBox

[Serializable]
public class GameStartTbox_Json
{
	public bool success;
	public tBoxGameInfo_Json gameInfo;				// 불러온 게임 정보
}


#endregion class-GameStart_tBox

#region class-AD

[Serializable]
public class AdReward_Json
{
	public int rid;
	public string name;
	public int cnt;
	public int rate;
}

[Serializable]
public class AdRewardTable_Json
{
	public int type;
	public string rid;
	public string count;
	public string rate;
}

[Serializable]
public class ADList_Json
{
	public int aid;
	public int ad_type;
	public int ad_activation;
	public int unlock_level;
	public int cooltime;
	public int reg_since_ago;
	public int reg_since_after;
	public int view_limit;
	public int play_count;
	public string exclude_country;
}

#endregion class-AD

public partial class NetworkManager : Singleton<NetworkManager> {

    public void GetIOSPush()
    {


        ReqIosPushSetting().
            Subscribe(
            resultJson =>
            {
                // A null here means the request failed or did not report success. In that case the
                // push settings are left unchanged.
                if (resultJson == null)
                    return;

                //ios푸시 정보
                IosPushManager.Instance.UpdateValue(resultJson.ToString());
            },
            e =>
            {
            }
            );

    }

    /// <summary>
    /// ios 푸시 주소 리퀘스트 ///
    /// </summary>
    /// <returns></returns>
    IObservable<JSONObject> ReqIosPushSetting()
    {
        // Never signals OnError. A failed request, or a reply without success true, emits null and
        // completes, so callers must test for null. Disposing does not cancel the request.
        return Observable.Create<JSONObject>(
            (observer) =>
            {
                JSONObject request = new JSONObject();

                request.AddField("cmd", "get_push_setting");
                request.AddField("id", 0);

                JSONObject jsonValue = new JSONObject();
                request.AddField("params", jsonValue);

                Singleton<NetworkManager>
                .Instance
                .Request(request)
                .Subscribe(
                result => {
                    bool hasSuccess = false;
                    

                    if (result != null && result.list != null && result.list.Count > 0 && result.list[0] != null)
                    {
                        JSONObject temp = result.list[0];
                        if (temp.keys != null && temp.keys.Contains("success"))
                        {
                            hasSuccess = (bool)temp["success"];
                        }
                    }

                    if (hasSuccess)
                    {
                        // Only the first element of the reply array is forwarded.
                        observer.OnNext(result.list[0]);
                    }
                    else
                    {
                        observer.OnNext(null);
                    }
                    observer.OnCompleted();
                },
                e => {
                    Debug.LogError(e.Message);
                    observer.OnNext(null);
                    observer.OnCompleted();
                });

                return Disposable.Create(() =>
                {
                });
            });
    }

    #region 리팩토링

    public IObservable<JSONObject> Post(JSONObject request, float reqTimeOut = -1f, string url = null)
    {
        var observable = WithErrorHandling(PostWWW(request, url), reqTimeOut);
        return observable;
    }

    private IObservable<WWW> PostWWW(JSONObject request, string url = null)
    {
        var requestBytes = request.ToString();

        WWWForm w = new WWWForm();
        // The whole JSON text, whether a single command or an array of commands, travels in the
        // one form field named "commands".
        w.AddField("commands", requestBytes);

        // Share keeps several subscribers from issuing the POST more than once. A null or empty
        // url falls back to serverURL.
        var observable = ObservableWWW.PostWWW(string.IsNullOrEmpty(url) ? serverURL : url, w).Share();
        return observable;
    }

    private IObservable<JSONObject> WithErrorHandling(IObservable<WWW> source, float reqTimeOut = -1f)
    {
        // A reqTimeOut of exactly -1 selects the default, the sum of connectionTimeout and
        // timeout; with 10 and 20 that gives a 30 second limit. Any other value, including 0, is
        // used as given in seconds.
        double useTimeOut = reqTimeOut != -1 ? reqTimeOut : (this.connectionTimeout + this.timeout);

        // Timeout sits before Retry, so an attempt that runs past the limit raises an error that
        // Retry handles first. Only when the retries are used up does the error reach the Catch
        // steps below.
        return source
            .Timeout(TimeSpan.FromSeconds(useTimeOut))
            .Retry(retry)
            .Select(www => www.text)
            .Select(text => new JSONObject(text))
            .Catch<JSONObject, System.TimeoutException>(e =>
            {
                Debug.LogError("TimeoutException : " + e);
                return Observable.Return(GenerateErrorJson(e));
            })
            .Catch<JSONObject, WWWErrorException>(e =>
            {
                Debug.LogError("WWWErrorException : " + e);
                return Observable.Return(GenerateErrorJson(e));
            })
            .Catch<JSONObject, System.Exception>(e =>
            {
                Debug.LogError("Exception : " + e);
                return Observable.Return(GenerateErrorJson(e));
            })
            .PublishLast()
            .RefCount();
    }

    /// <summary>
    /// 서버에서 json 데이터를 불러오지 못했을 경우 또는 에러가 발생했을 경우 호출됨.
    /// 에러 방지 코드가 들어가있음.
    /// </summary>
    private JSONObject GenerateErrorJson(System.Exception e)
    {
        // Mirrors the shape of a server reply, an array whose first element carries success false.
        // Callers that read list[0] therefore treat a local failure the same way as a rejected
        // command.
        var json = new JSONObject();
        var data = new JSONObject();
        data.AddField("success", false);
        json.Add(data);
        return json;
    }

    public IObservable<bool> ReqSetWelcomebackReward()
    {
        // Emits one bool and completes. The value is true only when the first reply element parses
        // with success true; a transport failure arrives as the generated success false reply and
        // so also yields false.
        return
        Observable.Create<bool>(
            (observer) =>
            {
                var request = new JSONObject();
                request.AddField("cmd", "set_ev_welcomeback_reward");
                request.AddField("id", 1);
                var param = new JSONObject();
                param.SetCAUID();
                request.AddField("params", param);

                var posted = Post(request); 
                posted.Subscribe(json =>
                {
                    if (!json.IsNull && json.list[0] != null)
                    {
                        
                        var resultObject = UnityEngine.JsonUtility.FromJson<BaseResult>(json.list[0].ToString());
                        if (resultObject.success)
                        {
                            observer.OnNext(true);
                        }
                        else
                        {
                            observer.OnNext(false);
                        }
                    }
                    else
                    {
                        observer.OnNext(false);
                    }
                    observer.OnCompleted();
                });

                return Disposable.Create(() =>
                {
                });
            });

    }

    public IObservable<bool> ReqNotice(int nid)
    {
        // Emits exactly one bool and completes. The returned disposable is empty, so disposing the
        // subscription does not cancel the POST.
        return Observable.Create<bool>(
            (observer) =>
            {
                var request = new JSONObject();
                request.AddField("cmd", "set_notice_reward");
                request.AddField("id", 0);
                var param = new JSONObject();
                param.SetCAUID();
                param.AddField("nid", nid);
                request.AddField("params", param);

                var userInfoReq = new JSONObject();
                userInfoReq.AddField("cmd", "user_info");
                userInfoReq.AddField("id", 1);
                var userParam = new JSONObject();
                userParam.SetCAUID();
                userInfoReq.AddField("params", userParam);


                var userItemReq = new JSONObject();
                userItemReq.AddField("cmd", "user_item");
                userItemReq.AddField("id", 2);
                var itemParam = new JSONObject();
                itemParam.SetCAUID();
                userItemReq.AddField("params", itemParam);


                // Three commands go out in one POST, and the replies are read back by position:
                // index 0 is the notice reward, 1 the user info and 2 the item list. This matches
                // the ids set above.
                var requestList = new JSONObject();
                requestList.Add(request);
                requestList.Add(userInfoReq);
                requestList.Add(userItemReq);

                var posted = Post(requestList);
                posted.Subscribe(json =>
                {
                    // Count > 2 requires all three replies. With fewer, the call reports false and
                    // nothing is applied.
                    if(!json.IsNull && json.list != null && json.list.Count > 2)
                    {
                        var returnNotice = json.list[0];
                        var returnUser = json.list[1];
                        var returnItem = json.list[2];
                        if (returnNotice != null && returnUser != null && returnUser.list != null && returnItem != null && returnItem.list != null)
                        {
                            // User info and items are only overwritten after the server confirms
                            // the notice reward. If the reward fails, local state is left as it
                            // was.
                            if (NoticeHandler(returnNotice))
                            {
                                UserInfoHandler(returnUser["result"]);
                                UserItemHandler(returnItem["result"]);
                                observer.OnNext(true);
                                observer.OnCompleted();
                                return;
                            }
                        }
                    }
                    observer.OnNext(false);
                    observer.OnCompleted();
                });

                return Disposable.Create(() =>
                {
                });
            });

    }

    bool NoticeHandler(JSONObject json)
    {
        var resultObject = UnityEngine.JsonUtility.FromJson<BaseResult>(json.ToString());
        return resultObject.success;
    }

    /// <summary>
    /// Returns false without touching anything while userInfo is still null, so user info is never
    /// created here.
    /// </summary>
    bool UserInfoHandler(JSONObject json)
    {
        if (json == null || json.list == null || userInfo == null)
            return false;
        SetUserInfo(json);
        return true;
    }

    bool UserItemHandler(JSONObject json)
    {
        if (json == null || json.list == null)
        {
            return false;
        }

        // Assumes userInfo is already set; only its item list is created when missing.
        if (userInfo.myItemList == null)
        {
            userInfo.myItemList = new List<MyItem_Json>();
        }
        // The list is cleared and rebuilt from the reply. Items the server omits are dropped, and
        // an empty reply leaves an empty list.
        userInfo.myItemList.Clear();
        for (int i = 0; i < json.list.Count; i++)
        {
            userInfo.myItemList.Add(ParseMyItem(json.list[i]));
        }

        CheckInGameItem(userInfo.myItemList);

        
        return true;
    }

    /// <summary>
    /// Passes the whole response array through. Post already converts network failures into a
    /// success false array, so those arrive through OnNext. OnError is raised here for a JSON null
    /// reply.
    /// </summary>
    public IObservable<JSONObject> Request(JSONObject jsonReq, float reqTimeOut = -1f)
    {
        return Observable.Create<JSONObject>(
            (observer) =>
            {
                var posted = Post(jsonReq, reqTimeOut);
                posted.Subscribe(json =>
                {
                    if (!json.IsNull)
                    {
                        observer.OnNext(json);
                    }
                    else
                    {
                        observer.OnError(new System.Exception("Json is NULL"));
                    }
                    observer.OnCompleted();
                }, e =>
                {
                    observer.OnError(e);
                });


                return Disposable.Create(() =>
                {
                });
            });
    }
    #endregion

    //군인복귀
    public void GetWelcomebackOver7daysInfo(System.Action handler, System.Action failAction)
    {
        // The callbacks are kept in fields. A second call made before the first reply arrives
        // replaces the handlers that the first reply will invoke.
        OnSuccessWelcomeBack7DayInfo = handler;
        OnFailWelcomeBack7DayInfo = failAction;
        JSONObject json = new JSONObject();
        json.AddField("cmd", "get_dormant_info");
        json.AddField("id", 0);
        JSONObject reqParam = new JSONObject();
        reqParam.SetCAUID();
        json.AddField("params", reqParam);

        // Sent as a one-element array; the reply is read back from its first element.
        JSONObject temp = new JSONObject();
        temp.Add(json);

        proxy.SendMessage(serverURL, temp.ToString(), retry, connectionTimeout, timeout, OnResultWelcomebackOver7DaysInfo, OnFailWelcomeBack, string.Empty);

    }

    /// <summary>
    /// Every error id leads to the same failure callback.
    /// </summary>
    private void OnFailWelcomeBack(int errorId)
    {
        if (OnFailWelcomeBack7DayInfo != null)
        {
            OnFailWelcomeBack7DayInfo();
        }
    }

    private void OnResultWelcomebackOver7DaysInfo(HTTPResponse response, string cmd, int retry)
    {
        JSONObject checkjson = new JSONObject(response.DataAsText);
        if (checkjson == null)
        {
            SendJsonError(cmd, retry);
            // The response flag is set on both failure branches. This method does not set it on
            // the success branch.
            GameGlobalData.isResonseWelcomebackOver7days = true;
            if (OnFailWelcomeBack7DayInfo != null)
            {
                OnFailWelcomeBack7DayInfo();
            }
        }
        else
        {
            // A reply without a first element, or without a result field in it, counts as a
            // failure, the same as unparseable text.
            if (checkjson.list == null || checkjson.list.Count == 0 || checkjson.list[0] == null || checkjson.list[0].GetField("result") == null)
            {
                SendJsonListError(cmd, retry);
                GameGlobalData.isResonseWelcomebackOver7days = true;
                if (OnFailWelcomeBack7DayInfo != null)
                {
                    OnFailWelcomeBack7DayInfo();
                }
            }
            else
            {
                string resultText = checkjson.list[0].GetField("result").ToString();
                // An empty result, "[]" or empty text, skips parsing but still calls the success
                // handler. Success therefore does not guarantee that new data was stored.
                if (resultText != "[]" && !string.IsNullOrEmpty(resultText))
                {
                    DataParseForUnity_WelcomebackOver7Days(resultText);
                }
                
                if (OnSuccessWelcomeBack7DayInfo != null)
                {
                    OnSuccessWelcomeBack7DayInfo();
                }
            }
        }
    }

    //보상받기
    public void SendClaimWelcomebackOver7Days(System.Action<bool> OnResult)
    {
        JSONObject json = new JSONObject();
        json.AddField("cmd", "set_claim_dormant");
        json.AddField("id", 0);
        JSONObject jsonParam = new JSONObject();
        jsonParam.SetCAUID();
        json.AddField("params", jsonParam);

        JSONObject temp = new JSONObject();
        temp.Add(json);
        // OnResult is called only from the response callback; no failure callback is passed to
        // SendMessage.
        proxy.SendMessage(serverURL, temp.ToString(), this.retry, connectionTimeout, timeout, (response, cmd, retry) => {
            JSONObject jsonData = new JSONObject(response.DataAsText);
            Debug.Log(response.DataAsText);
            if (jsonData == null)
            {
                OnResult(false);
            }
            else
            {
                OnResult(jsonData.HasSuccess());
            }
        }, null, string.Empty);
    }

    public class ipAPIData
	{
		public string status;
		public string country;
		public string countryCode;
	}

    #region Amazon

    public class ResultAmazonChallengeInfo {
        public int is_new_member;
        public string start_date;
        public string end_date;
        public int remain_time;
        public int is_reward_treasurehunt;
        public int is_reward_level100;
        public int is_reward_level30;
        public int id;
    }

    public class ResultAmazonProductRemainInfo {
        public int treasurehunt_remain;
        public int level100_remain;
        public int level30_remain;
    }

    public class ResultAmazonRewardInfo {
        public string reward_notification_url;
    }

    #endregion

    public class BaseResult
    {
        public bool success;
    }
    
    static string netLogDir = "/Users/devuser/downloads/";

	////IP address API
	static string URL_IP_API => GameConstant.IP_API_URL;

	public enum NETWORK_ERROR_CODE
	{
		SUCCESS				= 0,
		ERROR				= 1,
		EMPTY_RESPONSE		= 2,
		JSON_PARSING_FAILED	= 3,
		RESULT_FAILED		= 4
	}

}
