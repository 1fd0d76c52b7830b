/*
 * Holds one deck's characters. Slots 0 to 2 are the player's own units and are kept in step with a
 * deck record (leader, unit1, unit2). Slot 3 is a friend character set on its own.
 * SetUserCharacter is the path that keeps the deck record and each character's team attachment in
 * sync, while the friend setter and the raw array bypass it. The copy constructor clones
 * characters, so changing a copy's characters leaves the source's characters alone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class BattleTeam
{
	[SerializeField]
	private UserCharacter[] _userCharacters = new UserCharacter[4];

	[SerializeField]
	private int teamIndex;

    [SerializeField]
    private ApiUnitTeam unitTeamInfo;

	public BattleTeam(int teamIndex) {
        this.teamIndex = teamIndex;
    }

	/// <summary>
	/// Clones each non-null character, but unitTeamInfo is assigned directly without cloning.
	/// </summary>
	public BattleTeam(BattleTeam other) : this(other.teamIndex) {
        for (int i = 0; i < _userCharacters.Length; ++i) {
            if (other._userCharacters[i] != null) {
                _userCharacters[i] = other._userCharacters[i].Clone();
            }
        }

        unitTeamInfo = other.unitTeamInfo;
	}

    /// <summary>
    /// Returns the backing array itself, so writes through it skip the detach, attach and deck
    /// updates that SetUserCharacter performs.
    /// </summary>
    public UserCharacter[] userCharacters
    {
        get 
		{
			return _userCharacters;
        }
    }

    public ApiUnitTeam UnitTeamInfo
    {
        get { return unitTeamInfo; }
    }

    public long DeckOid
    {
        // Each deck accessor yields 0 while no team info has been set.
        get { return unitTeamInfo == null ? 0 : unitTeamInfo.deck_oid; }
    }

    public long DeckSlotNumber
    {
        get { return unitTeamInfo == null ? 0 : unitTeamInfo.slotnum; }
    }

    public long DeckLeaderOid
    {
        get { return unitTeamInfo == null ? 0 : unitTeamInfo.leader; }
    }

    public long DeckUnitOid1
    {
        get { return unitTeamInfo == null ? 0 : unitTeamInfo.unit1; }
    }

    public long DeckUnitOid2
    {
        get { return unitTeamInfo == null ? 0 : unitTeamInfo.unit2; }
    }
	
	public int TeamIndex {
		get {
			return this.teamIndex;
		}
	}
	
	public UserCharacter GetUserCharacter(int index)
	{
		return _userCharacters[index];
	}
	
	/// <summary>
	/// Returns true only when another of slots 0 to 2 already holds the same char_id with a
	/// different uid. The first char_id match decides the result, and the friend slot is never
	/// searched.
	/// </summary>
	public bool CheckSameUnit(int selectTeamPosition, UserCharacter character)
	{
		if(_userCharacters[selectTeamPosition] == null) {
			// 空いている場所との比較
			for(int i = 0; i < _userCharacters.Length - 1; ++i) {
				if(_userCharacters[i] != null) {
					if(_userCharacters[i].char_id == character.char_id) {
						if(_userCharacters[i].uid == character.uid) {
							// Oidも一緒 = 同じキャラ
							return false;
						} else {
							// キャラは同じだけどOidが違う = 違うキャラ
							return true;
						}
					}
				}
			}
			// 既に配置されていない
			return false;
		} else {
			// 配置済の場所との比較
			if(_userCharacters[selectTeamPosition].char_id == character.char_id) {
				// 同じ場所にいるのは判定に入れない
				return false;
			}
			// Reached only when the target slot holds a different char_id. For example, putting a
			// character into slot 1 whose char_id already sits in slot 2 under another uid returns
			// true.
			for(int i = 0; i < _userCharacters.Length - 1; ++i) {
				if(_userCharacters[i] != null) {
					if(_userCharacters[i].char_id == character.char_id) {
						if(_userCharacters[i].uid == character.uid) {
							// Oidも一緒 = 同じキャラ
							return false;
						} else {
							// キャラは同じだけどOidが違う = 違うキャラ
							return true;
						}
					}
				}
			}
			// 既に配置されていない
			return false;
		}
	}
	
	/// <summary>
	/// Matches with == and returns the first index found, or -1 when the character is in no slot,
	/// the friend slot included.
	/// </summary>
	public int GetTeamPosition( UserCharacter userCharacter )
	{
		for( int i = 0; i < _userCharacters.Length; ++i ) {
			if (_userCharacters[i] == userCharacter) {
				return i;
			}
		}
		return -1;
	}
	
	public void SetUnitTeam(ApiUnitTeam team)
    {
        unitTeamInfo = team;
    }

    public void SetUnitTeamUsed(bool isUsed)
    {
        if (unitTeamInfo != null)
        {
            unitTeamInfo.is_use = isUsed;
        }
    }

	/// <summary>
	/// For slots 0 to 2, the old occupant is detached from this team index before the new one is
	/// attached. The new unit_oid, or 0 for null, is then written into leader, unit1 or unit2. Any
	/// other index skips all of this and only stores into the array, so index 3 writes the friend
	/// slot.
	/// </summary>
	public void SetUserCharacter (int index, UserCharacter uc)
	{
		if (0 <= index && index < 3) {
			if (_userCharacters [index] != null) {
                _userCharacters[index].DettachBattleTeamIndex(TeamIndex);
			}
            long oid = 0;
            if (uc != null) {
                oid = uc.UserUnit.unit_oid;
                uc.AttachBattleTeamIndex(TeamIndex);
            }
            if (unitTeamInfo != null) {
                if (index == 0) {
                    unitTeamInfo.leader = oid;
                } else if (index == 1) {
                    unitTeamInfo.unit1 = oid;
                } else if (index == 2) {
                    unitTeamInfo.unit2 = oid;
                }   
            }
		}

		_userCharacters [index] = uc;
	}



    public UserCharacter GetFriendCharacter()
    {
        return _userCharacters[3];
    }

    public void SetFriendCharacter(UserCharacter uc)
    {
        _userCharacters[3] = uc;
    }

	
	public List<UserCharacter> ToUserCharacterList ()
	{			
		var list = _userCharacters.Where (c => c != null).ToList ();
		
		return list;
	}
	
	
	
	/// <summary>
	/// Unlike ToUserCharacterList, leaves out the friend slot.
	/// </summary>
	public List<UserCharacter> GetMyUserCharacterList ()
	{
		var list = new List<UserCharacter> ();
		
		for (int i = 0; i < 3; i++) {
			if (_userCharacters [i] != null) {
				list.Add (_userCharacters [i]);					
			}
		}
		
		return list;
    }
}
