/*
 * Point mass moved by simple Euler steps. Each frame, forces added through AddForce are divided by
 * mass, added to a constant acceleration, and used to update velocity and then position. Integrate
 * does not clear the force sum, so ClearAccumulators must be called between frames or forces carry
 * over.
 */
using UnityEngine;

namespace Lannovia{
	[System.Serializable]
	public class Body{

		[SerializeField]
		protected float mass;

		[SerializeField]
		protected float inverseMass;

		[SerializeField]
		protected Vector3 position;

		[SerializeField]
		protected Vector3 velocity;

		[SerializeField]
		protected bool awake;

		[SerializeField]
		protected Vector3 forceAccum;

		[SerializeField]
		protected Vector3 acceleration;

		[SerializeField]
		protected Vector3 lastFrameAcceleration;

		public Body(){

		}

		public float Mass{

			set{
				mass = value;
				// float.MaxValue stands for an immovable body and gets inverse mass 0.
				inverseMass = (value == float.MaxValue) ? 0 : 1/mass;
			}get{
				return mass;
			}

		}

		public float InverseMass{
			
			set{
				inverseMass = value;
				// An inverse mass of 0 maps back to float.MaxValue, so the two setters agree.
				mass = (value == 0) ? float.MaxValue : 1/inverseMass;
			}get{
				return inverseMass;
			}
			
		}

		public void Integrate(){
			float deltaTime = Time.deltaTime;

			lastFrameAcceleration = acceleration;
			lastFrameAcceleration += forceAccum * inverseMass;

			velocity += lastFrameAcceleration * deltaTime;
			
			// Position uses the velocity just updated, not the one from before this step.
			position += velocity * deltaTime;
		}

		public Vector3 GetPosition(){
			return position;
		}

		public void SetPosition(Vector3 position){
			this.position = position;
		}

		public Vector3 GetVelocity(){
			return velocity;
		}

		public void SetVelocity(Vector3 velocity){
			this.velocity = velocity;
		}
		
		public void ClearAccumulators(){
			forceAccum.Set(0, 0, 0);
		}

		public void AddForce(Vector3 force){
			forceAccum += force;
		}

		public Vector3 GetAcceleration(){
			return acceleration;
		}

		public void SetAcceleration(Vector3 acceleration){
			this.acceleration = acceleration;
		}

		public void Impulse(Vector3 impulse){

		}

		public void Stop(){
			velocity.Set(0,0,0);
		}

	}

}
