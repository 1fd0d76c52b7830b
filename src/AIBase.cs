using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ↓↓↓ Enemyに使用している ↓↓↓
/// 簡易的な敵AI
/// </summary>
public class AIBase : MonoBehaviour {

	[SerializeField]
	protected Unit owner;
	public Unit Owner{
		get { return owner; }
		set { owner = value; }
	}

	//敵キャラから見て索敵できる範囲
	double areaRadius;
	Vector3 direction;

	void Awake () {
		owner = this.gameObject.GetComponent<Unit>();

		//Areaの表示の指定
		areaRadius = owner.Radius * 3f;
	}

	/// <summary>
	///  //  - プレイヤーまでの距離により行動をきめている
	///  フィールドに出ているユニットを判定して索敵範囲内にいて生存しているなら条件に追加
	///  その中から、 体力の少ないユニットから順に選び
	///  自分から一番近いプレイヤーキャラを狙うように修正
	///
	///指定したものがUserじゃなかったら狙わない
	///  プレイヤーをを見つけたら，向きを変えて攻撃を仕掛ける
	/// </summary>
	/// <param name="unitList">Unit list.</param>
	public virtual void Act( List<Unit> unitList )
	{
		//索敵範囲内にいて生存しているUserのUnit
		Unit target = unitList.Where((u) => u.IsUser && u.IsAlive && Vector3.Distance(u.CenterPosition, owner.CenterPosition) <= areaRadius + u.Radius)
			//残HPが少ないのから選ぶ
			.OrderBy((u) => u.HP).FirstOrDefault();

		//索敵範囲内にUserが見つからなかったら
		if(target == null)
		{
			//一番近くのUserを選ぶ
			//プレイヤーまでの距離
			target = unitList.Where((u) => u.IsUser && u.IsAlive)
				.OrderBy((u) => Vector3.Distance(u.CenterPosition, owner.CenterPosition)).FirstOrDefault();
		}

		if(target)
		{
			direction = target.CenterPosition - owner.CenterPosition;
			//うちまーす発射
			owner.Shoot(direction);
		}
		else
		{
			//どのUserも離れていて、戦闘範囲にいないとき
			// - Userが索敵範囲内に入らなければ，行動しないプログラム
		}
	}

	/// <summary>
	/// Shows the arrow.
	/// </summary>
	public void ShowArrow()
	{
			float angle = Vector3.Angle(Vector3.up, direction);

			// Random.Range with floats is inclusive at both ends, so r2 falls between angle-20 and
			// angle-10 regardless of argument order.
			float r1 = angle + UnityEngine.Random.Range(10f, 20f);
			float r2 = angle + UnityEngine.Random.Range(-10f, -20f);

			// Mathf.Sin and Cos take radians while angle is in degrees, so r1 and r2 are converted
			// to radians here.
			float y = Vector3.up.y * Mathf.Sin(r1 * Mathf.Deg2Rad);
			float x = Vector3.up.y * Mathf.Cos(r1 * Mathf.Deg2Rad);
			Vector3 v1 = new Vector3(y, x , 0);
			y = Vector3.up.y * Mathf.Sin(r2 * Mathf.Deg2Rad);
			x = Vector3.up.y * Mathf.Cos(r2 * Mathf.Deg2Rad);
			Vector3 v2 = new Vector3(y, x , 0);

			owner.unitSelector .ShowEnemyArrowAnimation (direction, v1, v2);
	}
}
