/*
 * Lazily created single world that holds a bounding rectangle and the registered collision
 * primitives. Step integrates each registered body once, using that frame's Time.deltaTime. Adding
 * or removing primitives while Step is running would change the list during its foreach, which
 * List does not allow.
 */
using UnityEngine;
using System.Collections.Generic;

using Lannovia;

namespace Lannovia{
	[System.Serializable]
	public class World{

		[SerializeField]
		protected Rect rect;

		[SerializeField]
		protected List<CollisionPrimitive> collisionPrimitiveList = new List<CollisionPrimitive>();

		private static World instance;

		public static World Instance{
			get{
				if(instance == null){
					instance = new World();
				}
				return instance;
			}
		}

		public Rect GetWorldRect(){
			return rect;
		}

		public void SetWorldRect(Rect rect){
			this.rect = rect;
		}

		public void AddCollisionPrimitive(CollisionPrimitive collisionPrimitive){
			collisionPrimitiveList.Add(collisionPrimitive);
		}

		public void RemoveCollisionPrimitive(CollisionPrimitive collisionPrimitive){
			collisionPrimitiveList.Remove(collisionPrimitive);
		}

		public void Step(){
			foreach(CollisionPrimitive collisionPrimitive in collisionPrimitiveList){
				collisionPrimitive.body.Integrate();
			}
		}

	}

}
