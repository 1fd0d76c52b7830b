/*
 * Scatters land mines onto random cells of a fixed 9 × 9 grid. RenewExDataList picks distinct cell
 * indices, and Execute spawns one mine per index at the owner's centre. Each mine is then tweened
 * to its cell, one after another.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

public class MobActiveSkillLandMine : MobActiveSkill {
	public static Vector3 []pointDataList;

	static MobActiveSkillLandMine() {
		// Index i*9+j holds x = (i−4)·10 and y = (j−4)·10 user meters, converted to game meters;
		// index 0 is (−40, −40) and index 40 is (0, 0).
		pointDataList = new Vector3[9 * 9];
		for (int i = 0; i < 9; i++) {
			for (int j = 0; j < 9; j++) {
				pointDataList[i * 9 + j] = new Vector3(GameMeterData.UserMeterToGameMeter((i - 4) * 10), GameMeterData.UserMeterToGameMeter((j - 4) * 10));
			}
		}
	}

	public override void Execute (Unit other) {
		for (int i = 0; i < exDataList.Count; i++) {
			GameObject go = EntityManager.Create<LandMine>();
			LandMine landMine = go.GetComponent<LandMine>();
			landMine.FromActiveSkillData(skillData);
			landMine.transform.position = Owner.CenterPosition;
			landMine.GetComponent<Animator>().SetBool ("move", true);

			Sequence mainSeq = new Sequence();
			// Mine i waits i seconds and then moves for 1 s, so it arrives at i+1 s, when its move
			// animation flag is cleared.
			mainSeq.AppendInterval(i * 1.0f);
			mainSeq.Append(HOTween.To(landMine.transform, 1, new TweenParms().Prop("position", MobActiveSkillLandMine.pointDataList[this.exDataList[i]])));
			mainSeq.AppendCallback( delegate {
				landMine.GetComponent<Animator>().SetBool ("move", false);
			});
			mainSeq.Play();
		}
	}

	public override void RenewExDataList() {
		exDataList.Clear();
		for (int i = 0; i < this.SkillData.SkillInfo.quantity; i++) {
			// Draws until an unused index comes up, so quantity must not exceed 81.
			while(true) {
				int idx = UnityEngine.Random.Range(0, 9*9);
				if (! exDataList.Contains(idx)) {
					exDataList.Add(idx);
					break;
				}
			}
		}
	}
}
