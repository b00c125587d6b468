/*
 * Watches a rigidbody on every physics step while it is awake. If the body drops far below the
 * ship, it is put back at its start point and stopped. Continuous collision detection is switched
 * on while the body moves fast, and back to discrete once it slows or touches something.
 */
using UnityEngine;

namespace Solnelix.LevelGenerationTool.PhysicsHelp
{
	public sealed class ColliderCheck : MonoBehaviour 
	{ 
		public static int continuousRequired = 0;

		public bool canGoOverEdge;

		public float minTimer = 0.3f;

		Vector3 startPosition;

		Rigidbody body;
		Vector3 lastPosition = Vector3.zero;

		void Start()
		{
			body = GetComponent<Rigidbody>();
			body.sleepThreshold = 0.1f;

			startPosition = transform.position;
			lastPosition = transform.position;
		}

		void FixedUpdate()
		{
			if (!body.IsSleeping())
			{
				BeneathLevelTest();

				if (Time.deltaTime > 0)
				{
					// Speed is the distance moved since the last awake step divided by the step
					// time. Above 0.77 units per second, CCD goes on and minTimer is reset to 1.
					// Because this runs before SwitchOffTest, a body that stays fast keeps CCD on.
					if (Vector3.Distance(lastPosition, transform.position) / Time.deltaTime > 0.77f)
					{
						SwitchOnCCD();
					}
				}

				SwitchOffTest();

				if (body.collisionDetectionMode == CollisionDetectionMode.ContinuousDynamic)
				{
					continuousRequired = 2;
				}

				lastPosition = transform.position;
			}
		}

		void SwitchOffTest()
		{
			if (body.collisionDetectionMode == CollisionDetectionMode.ContinuousDynamic)
			{
				minTimer -= Time.deltaTime;

				if (minTimer < 0)
				{
					SwitchOffCCD();
				}
			}
		}

		void BeneathLevelTest()
		{
			if (GetComponent<Rigidbody>().position.y < LevelSettings.Settings.ShipPos.y - 50 && !canGoOverEdge)
			{
				GetComponent<Rigidbody>().position = startPosition;
				GetComponent<Rigidbody>().velocity = Vector3.zero;
				GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			}
		}

		void OnCollisionEnter(Collision _collision)
		{
			// Zeroing the timer lets the next SwitchOffTest turn CCD off, unless the body is still
			// fast enough to re-arm it.
			minTimer = 0;
		}

		void SetCollisionDetectionMode(CollisionDetectionMode _mode)
		{
			if (body.collisionDetectionMode != _mode)
			{
				body.collisionDetectionMode = _mode;
			}
		}

		public void SwitchOnCCD()
		{
			minTimer = 1;
			SetCollisionDetectionMode(CollisionDetectionMode.ContinuousDynamic);
		}

		void SwitchOffCCD()
		{
			SetCollisionDetectionMode(CollisionDetectionMode.Discrete);
		}
	}
}
