/*
 * Scene component that pairs a new Body, created in Awake, with a circle or box shape tag and a
 * radius.
 */
using UnityEngine;

namespace Lannovia{
	[System.Serializable]
	public class CollisionPrimitive : MonoBehaviour{
		
		[SerializeField]
		public Body body;

		[SerializeField]
		public Type type;

		[SerializeField]
		protected float radius;

		public enum Type{
			
			Circle, Box
		}

		public float Radius{
			set{
				radius = value;
			}get{
				return radius;
			}
		}

		void Awake(){
			body = new Body();
		}

	}

}
