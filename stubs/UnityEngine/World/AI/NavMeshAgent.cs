// Stand-in for Unity's UnityEngine.AI.NavMeshAgent: walks straight towards the destination on the plane y = 0.
namespace UnityEngine.AI
{
	public sealed class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float angularSpeed = 120f;
		public float acceleration = 8f;
		public float stoppingDistance;
		public float radius = 0.5f;
		public float height = 2f;
		public float baseOffset;
		public bool autoBraking = true;
		public bool updatePosition = true;
		public bool updateRotation = true;

		private Vector3 m_NextPosition;
		private Vector3 m_Destination;
		private Vector3 m_Velocity;
		private bool m_HasPath;
		private bool m_Placed;
		private bool m_Stopped;

		public NavMeshAgent() { WorldLoop.Ensure(); }

		void OnEnable() { m_Placed = false; }

		void Place()
		{
			if (m_Placed) return;
			m_Placed = true;
			m_NextPosition = OnPlane(transform.position);
		}

		static Vector3 OnPlane(Vector3 p) { return new Vector3(p.x, 0f, p.z); }

		public Vector3 nextPosition
		{
			get { Place(); return m_NextPosition; }
			set
			{
				m_Placed = true;
				m_NextPosition = OnPlane(value);
				if (updatePosition) transform.position = m_NextPosition;
			}
		}

		public Vector3 destination
		{
			get { Place(); return m_HasPath ? m_Destination : m_NextPosition; }
			set { SetDestination(value); }
		}

		public bool SetDestination(Vector3 target)
		{
			Place();
			m_Destination = OnPlane(target);
			m_HasPath = true;
			return true;
		}

		public bool hasPath { get { return m_HasPath; } }
		/// <summary>
		/// Paths are ready at once here, so this is never true, and SetDestination always succeeds.
		/// </summary>
		public bool pathPending { get { return false; } }
		/// <summary>
		/// True whenever the agent is active, with no check of where it stands.
		/// </summary>
		public bool isOnNavMesh { get { return enabled && gameObject.activeInHierarchy; } }
		public bool isStopped { get { return m_Stopped; } set { m_Stopped = value; } }
		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 steeringTarget { get { return destination; } }

		public Vector3 desiredVelocity
		{
			get
			{
				if (!m_HasPath || m_Stopped) return Vector3.zero;
				Vector3 d = m_Destination - m_NextPosition;
				if (d.magnitude <= stoppingDistance) return Vector3.zero;
				return d.normalized * speed;
			}
		}

		public float remainingDistance
		{
			get { Place(); return m_HasPath ? (m_Destination - m_NextPosition).magnitude : 0f; }
		}

		public bool Warp(Vector3 newPosition)
		{
			m_Placed = true;
			m_NextPosition = OnPlane(newPosition);
			m_HasPath = false;
			m_Velocity = Vector3.zero;
			transform.position = m_NextPosition;
			return true;
		}

		public void ResetPath()
		{
			m_HasPath = false;
			m_Velocity = Vector3.zero;
		}

		public void Stop() { m_Stopped = true; }
		public void Resume() { m_Stopped = false; }

		internal void Step()
		{
			Place();
			float dt = Time.deltaTime;
			Vector3 from = m_NextPosition;
			if (m_HasPath && !m_Stopped && dt > 0f)
			{
				Vector3 to = m_Destination - from;
				// Moves at full speed from the first frame in a straight line. Unlike Unity's
				// agent, acceleration, autoBraking, radius and obstacles play no part.
				float step = Mathf.Min(speed * dt, Mathf.Max(0f, to.magnitude - stoppingDistance));
				if (step > 0f) m_NextPosition = from + to.normalized * step;
			}
			m_Velocity = dt > 0f ? (m_NextPosition - from) / dt : Vector3.zero;
			if (updatePosition) transform.position = m_NextPosition;
			if (updateRotation && m_Velocity.sqrMagnitude > 1E-06f)
			{
				Quaternion look = Quaternion.LookRotation(new Vector3(m_Velocity.x, 0f, m_Velocity.z));
				transform.rotation = Quaternion.RotateTowards(transform.rotation, look, angularSpeed * dt);
			}
		}
	}
}
