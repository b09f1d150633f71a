/*
 * Keeps a per-mode online leaderboard in the NCMB class "Ranking": it fetches the top scores,
 * counts higher scores to work out a player's rank, saves or updates a player's record, and
 * renames saved records. Queries filter by the mode from CommonManager and by Cheat equal to 0.
 * IDs of newly saved records go to DataBaseManager under per-mode keys, so later updates and
 * ChangeName can target the same record. Results arrive in callbacks, so GetRank and GetRanking
 * return what the last finished request left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using NCMB;

public class RankingManager : MonoBehaviour
{
  /// <summary>
  /// Holds 0 until a count finishes, -1 after a failed count, otherwise one more than the number of
  /// strictly higher scores.
  /// </summary>
  private int current_rank = 0;
  private int all_count = 0;

  public static RankingManager Instance;

  private string rankingClassName = "Ranking";

  /// <summary>
  /// Maximum number of entries FetchRanking requests.
  /// </summary>
  private int count = 100;

  private List<RankingData> rankingDataList = new List<RankingData>();

  public bool IsRankingDataValid { get; private set; }

  /// <summary>
  /// Keeps the first instance as the persistent singleton; a later copy destroys its own game
  /// object.
  /// </summary>
  public void Awake()
  {
    if (Instance != null)
    {
      Destroy(gameObject);
    }
    else
    {
      Instance = this;
      DontDestroyOnLoad(gameObject);
      CheckNCMBValid();
    }
  }

  public void FetchRanking(UnityAction callback = null)
  {
    // When offline the callback still runs, and the list and IsRankingDataValid keep their
    // previous values.
    if (!CheckNCMBValid())
    {
      if (callback != null)
        callback();
      return;
    }

    NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(rankingClassName);
    query.WhereEqualTo("Mode", SingletonMonoBehaviour<CommonManager>.Instance.GetMode());
    query.WhereEqualTo("Cheat", 0);
    query.OrderByDescending("Score");
    query.Limit = count;

    query.FindAsync((List<NCMBObject> objList, NCMBException e) =>
    {
      if (e != null)
      {
        IsRankingDataValid = false;
      }
      else
      {
        // Ranks follow the descending result order, so equal scores get different consecutive
        // ranks here.
        int rankNum = 1;

        // Clearing only on success means a failed fetch leaves the previous entries in place.
        rankingDataList.Clear();
        foreach (NCMBObject obj in objList)
        {
          rankingDataList.Add(new RankingData(rankNum++, obj["Name"] as string, System.Convert.ToInt32( obj["Score"]), obj.ObjectId));
        }
        IsRankingDataValid = true;
      }
      if (callback != null)
        callback();
      return;
    });
  }

  public void FetchRank(int high_score)
  {
    NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(rankingClassName);
    query.WhereEqualTo("Mode", SingletonMonoBehaviour<CommonManager>.Instance.GetMode());
    query.WhereEqualTo("Cheat", 0);
    // Strictly greater: with stored scores 500, 300, 300 and high_score 300, the count is 1 and
    // the rank 2, so ties share a rank.
    query.WhereGreaterThan("Score", high_score);
    query.CountAsync((int count, NCMBException e) =>
    {
      if (e != null)
      {
        current_rank = -1;
      }
      else
      {
        current_rank = count + 1;
      }
      return;
    });
  }

  public int GetRank()
  {
    return current_rank;
  }

  public void SaveHighScore(string name, int score, string obj_id="")
  {
    // Offline or non-positive scores save nothing and leave the rank unchanged.
    if(!CheckNCMBValid() || score <= 0)
    {
      return;
    }

    NCMBObject obj = new NCMBObject(rankingClassName);
    if (string.IsNullOrEmpty(name))
    {
      name = "名無し";
    }
    // An empty ID creates a new record; once saved, its ID is stored only for modes 1 and 2.
    if (obj_id == string.Empty)
    {
      obj["Mode"] = SingletonMonoBehaviour<CommonManager>.Instance.GetMode();
      obj["Name"] = name;
      obj["Score"] = score;
      obj["Cheat"] = 0;
      obj.SaveAsync((NCMBException e) =>
      {
        if (e == null)
        {
          // 保存に成功した場合の処理
          switch(SingletonMonoBehaviour<CommonManager>.Instance.GetMode())
          {
              case 1:
              SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("ID_PUZZLE", obj.ObjectId );
              break;
              case 2:
              SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("ID_ACTION", obj.ObjectId );
              break;
          }
        }
      });
    }
    else
    {
      obj["Mode"] = SingletonMonoBehaviour<CommonManager>.Instance.GetMode();
      obj["Name"] = name;
      obj["Score"] = score;
      // Setting the ID makes this save write to the existing record.
      obj.ObjectId = obj_id;
      obj.SaveAsync((NCMBException e) =>
      {
      });
    }

    // Runs right after the save request is sent, not from its callback.
    FetchRank(score);
  }

  public List<RankingData> GetRanking()
  {
    // Returns the live list, which the next successful fetch clears and refills.
    return rankingDataList;
  }

  private bool CheckNCMBValid()
  {
    if (Application.internetReachability == NetworkReachability.NotReachable)
    {
      //ネットワークに接続されていない場合の処理
      Debug.LogWarning("ネットワーク接続がありません。");
      return false;
    }

    return true;
  }

  public void ChangeName(string name)
  {
    if (string.IsNullOrEmpty(name))
    {
      name = "名無し";
    }

    // Each stored mode record gets a rename-only save; an empty stored ID skips that mode.
    string obj_id_puzzle = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("ID_PUZZLE");
    if(obj_id_puzzle != string.Empty)
    {
      NCMBObject obj = new NCMBObject(rankingClassName);
      obj["Name"] = name;
      obj.ObjectId = obj_id_puzzle;
      obj.SaveAsync((NCMBException e) =>
      {
      });
    }

    string obj_id_action = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("ID_ACTION");
    if(obj_id_action != string.Empty)
    {
      NCMBObject obj = new NCMBObject(rankingClassName);
      obj["Name"] = name;
      obj.ObjectId = obj_id_action;
      obj.SaveAsync((NCMBException e) =>
      {
      });
    }
  }
}

/// <summary>
/// One leaderboard row, fixed once constructed.
/// </summary>
public class RankingData
{
  public readonly int rankNum;
  public readonly string name;
  public readonly int score;
  public readonly string objectid;

  public RankingData(int rankNum, string name, int score, string objectid)
  {
    this.rankNum = rankNum;
    this.name = name;
    this.score = score;
    this.objectid = objectid;
  }
}
