// Stand-in for Unity's UnityEngine.Animator: a parameter store, states with timed events from a controller file, and plain root motion.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Resources path of the controller's JSON text asset, e.g. "Animators/Tiger".
		public string controller;
		// Root motion at AxisZ = 1 (units per second, "Run" bool picks the run speed) and turning at AxisX = 1 (degrees per second).
		public float rootMoveSpeed = 2f;
		public float rootRunSpeed = 5f;
		public float rootTurnSpeed = 180f;

		[SerializeField] private float m_Speed = 1f;
		[SerializeField] private bool m_ApplyRootMotion;

		sealed class Parameter
		{
			internal string name;
			internal int hash;
			internal AnimatorControllerParameterType type;
			internal float value;
		}

		private readonly Dictionary<int, Parameter> parameterByHash = new Dictionary<int, Parameter>();
		private readonly List<Parameter> parameterOrder = new List<Parameter>();
		private AnimatorControllerFile file;
		private bool loaded;
		private AnimatorControllerFile.State current;
		private float stateTime;
		private float eventsFrom;
		private bool fresh;
		private readonly Dictionary<AnimatorControllerFile.State, List<StateMachineBehaviour>> behaviours = new Dictionary<AnimatorControllerFile.State, List<StateMachineBehaviour>>();
		private Vector3 m_RootPosition;
		private Quaternion m_RootRotation = Quaternion.identity;
		private Vector3 m_DeltaPosition;
		private Quaternion m_DeltaRotation = Quaternion.identity;

		static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		static readonly Dictionary<Type, bool> movesItself = new Dictionary<Type, bool>();
		static readonly uint[] crcTable = MakeCrcTable();
		static readonly int axisXHash = StringToHash("AxisX");
		static readonly int axisZHash = StringToHash("AxisZ");
		static readonly int runHash = StringToHash("Run");

		public Animator() { WorldLoop.Ensure(); }

		public float speed { get { return m_Speed; } set { m_Speed = value; } }
		public bool applyRootMotion { get { return m_ApplyRootMotion; } set { m_ApplyRootMotion = value; } }
		public Vector3 rootPosition { get { return m_RootPosition; } set { m_RootPosition = value; } }
		public Quaternion rootRotation { get { return m_RootRotation; } set { m_RootRotation = value; } }
		public Vector3 deltaPosition { get { return m_DeltaPosition; } }
		public Quaternion deltaRotation { get { return m_DeltaRotation; } }
		/// <summary>
		/// These are fixed answers here: the controller always counts as ready, root motion always
		/// exists and there is a single layer.
		/// </summary>
		public bool isInitialized { get { return true; } }
		public bool hasRootMotion { get { return true; } }
		public int layerCount { get { return 1; } }

		// CRC-32 of the UTF-8 name, as Unity's hash.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			int hash = (int)~crc;
			lock (names) names[hash] = name;
			return hash;
		}

		static uint[] MakeCrcTable()
		{
			uint[] table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[i] = c;
			}
			return table;
		}

		void Load()
		{
			if (loaded) return;
			loaded = true;
			if (string.IsNullOrEmpty(controller)) return;
			file = AnimatorControllerFile.Load(controller);
			if (file == null) return;
			foreach (var p in file.parameters) GetOrAdd(StringToHash(p.Key), p.Value);
			foreach (AnimatorControllerFile.State s in file.states)
			{
				List<StateMachineBehaviour> list = new List<StateMachineBehaviour>();
				foreach (var entry in s.behaviours)
				{
					StateMachineBehaviour b = AnimatorControllerFile.CreateBehaviour(entry);
					if (b != null) list.Add(b);
				}
				behaviours[s] = list;
			}
			if (file.defaultState != null) Enter(file.Find(file.defaultState), 0f);
		}

		Parameter GetOrAdd(int hash, AnimatorControllerParameterType type)
		{
			Parameter p;
			if (!parameterByHash.TryGetValue(hash, out p))
			{
				string name;
				lock (names) names.TryGetValue(hash, out name);
				p = new Parameter { name = name, hash = hash, type = type };
				parameterByHash[hash] = p;
				parameterOrder.Add(p);
			}
			return p;
		}

		float Get(int hash)
		{
			Load();
			Parameter p;
			return parameterByHash.TryGetValue(hash, out p) ? p.value : 0f;
		}

		/// <summary>
		/// An unknown parameter is created on its first Set, and a Get of one gives 0. Unity
		/// instead warns that the parameter does not exist and changes nothing.
		/// </summary>
		void Set(int hash, AnimatorControllerParameterType type, float value)
		{
			Load();
			GetOrAdd(hash, type).value = value;
		}

		public bool GetBool(int id) { return Get(id) != 0f; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public void SetBool(int id, bool value) { Set(id, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public int GetInteger(int id) { return (int)Get(id); }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public void SetInteger(int id, int value) { Set(id, AnimatorControllerParameterType.Int, value); }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public float GetFloat(int id) { return Get(id); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public void SetFloat(int id, float value) { Set(id, AnimatorControllerParameterType.Float, value); }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 1f); }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 0f); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				Load();
				AnimatorControllerParameter[] list = new AnimatorControllerParameter[parameterOrder.Count];
				for (int i = 0; i < list.Length; i++)
				{
					Parameter p = parameterOrder[i];
					list[i] = new AnimatorControllerParameter { name = p.name, hash = p.hash, type = p.type };
				}
				return list;
			}
		}

		public int parameterCount { get { Load(); return parameterOrder.Count; } }
		public AnimatorControllerParameter GetParameter(int index) { return parameters[index]; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Load();
			AnimatorControllerFile.State s = file != null ? file.Find(stateNameHash) : null;
			// An unknown state does nothing here, silently, whereas Unity logs a warning. The
			// layer argument is ignored.
			if (s != null) Enter(s, normalizedTime > 0f ? normalizedTime : 0f);
		}

		/// <summary>
		/// Crossfades jump straight to the state because the transition duration is ignored, so no
		/// blend or transition is ever seen.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateName, layer, normalizedTime); }
		public void CrossFade(int stateNameHash, float normalizedTransitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash, layer, normalizedTime); }
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1) { Play(stateName, layer); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Load();
			// layerIndex is ignored, and the one current state is returned.
			return Info(current, stateTime);
		}

		/// <summary>
		/// No transitions exist in this stub. The next state is always empty, IsInTransition is
		/// always false, and layer weights stay at 1 whatever is set.
		/// </summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }
		public float GetLayerWeight(int layerIndex) { return 1f; }
		public void SetLayerWeight(int layerIndex, float weight) { }

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			T[] all = GetBehaviours<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			Load();
			List<T> found = new List<T>();
			foreach (var list in behaviours.Values)
			{
				foreach (StateMachineBehaviour b in list)
				{
					if (b is T t) found.Add(t);
				}
			}
			return found.ToArray();
		}

		AnimatorStateInfo Info(AnimatorControllerFile.State s, float time)
		{
			return new AnimatorStateInfo { name = s != null ? s.name : "", time = time, stateLength = s != null ? s.length : 0f, stateSpeed = m_Speed, isLoop = s != null && s.loop };
		}

		void Enter(AnimatorControllerFile.State s, float normalizedTime)
		{
			if (current != null)
			{
				AnimatorControllerFile.State old = current;
				foreach (StateMachineBehaviour b in behaviours[old]) b.OnStateExit(this, Info(old, stateTime), 0);
			}
			current = s;
			stateTime = s != null ? normalizedTime * s.length : 0f;
			eventsFrom = stateTime;
			fresh = true;
			if (s == null) return;
			int hash = StringToHash("Base Layer." + s.name);
			foreach (StateMachineBehaviour b in behaviours[s])
			{
				b.OnStateMachineEnter(this, hash);
				b.OnStateEnter(this, Info(s, stateTime), 0);
			}
		}

		bool Holds(List<AnimatorControllerFile.Condition> conditions)
		{
			foreach (AnimatorControllerFile.Condition c in conditions)
			{
				if (!AnimatorControllerFile.Holds(c, Get(StringToHash(c.parameter)))) return false;
			}
			return true;
		}

		AnimatorControllerFile.State AfterEnd(AnimatorControllerFile.State s)
		{
			return file.Find(s.next ?? file.defaultState ?? "");
		}

		internal void Step()
		{
			Load();
			if (file != null) StepStates(Time.deltaTime * m_Speed);
			StepRootMotion(Time.deltaTime);
		}

		void StepStates(float advance)
		{
			bool moved = false;
			foreach (Parameter p in parameterOrder)
			{
				if (p.type != AnimatorControllerParameterType.Trigger || p.value == 0f) continue;
				if (p.name == null) lock (names) names.TryGetValue(p.hash, out p.name);
				foreach (AnimatorControllerFile.State s in file.states)
				{
					if (s.trigger == p.name && Holds(s.when))
					{
						p.value = 0f;
						Enter(s, 0f);
						moved = true;
						break;
					}
				}
				if (moved) break;
			}
			if (!moved && (current == null || current.name == file.defaultState))
			{
				foreach (AnimatorControllerFile.State s in file.states)
				{
					if (s.trigger == "" && s.when.Count > 0 && s != current && Holds(s.when))
					{
						Enter(s, 0f);
						moved = true;
						break;
					}
				}
			}
			if (!moved && current != null && current.exitWhen.Count > 0 && Holds(current.exitWhen)) Enter(AfterEnd(current), 0f);
			if (current == null) return;

			AnimatorControllerFile.State state = current;
			stateTime += advance;
			float upTo = state.length > 0f ? Math.Min(stateTime, state.length) : stateTime;
			FireEvents(state, eventsFrom, upTo, fresh);
			fresh = false;
			eventsFrom = upTo;
			if (current != state || stateTime < state.length) return;
			if (state.loop && state.length > 0f)
			{
				stateTime -= state.length * (float)Math.Floor(stateTime / state.length);
				FireEvents(state, 0f, stateTime, true);
				eventsFrom = stateTime;
				return;
			}
			if (!state.loop) Enter(AfterEnd(state), 0f);
		}

		void FireEvents(AnimatorControllerFile.State state, float from, float to, bool includeFrom)
		{
			foreach (AnimatorControllerFile.TimedEvent e in state.events)
			{
				if (current != state) return;
				if ((e.time > from || (includeFrom && e.time >= from)) && e.time <= to) SendEvent(e);
			}
		}

		// The argument follows the receiving method's parameter, as Unity's animation events do.
		void SendEvent(AnimatorControllerFile.TimedEvent e)
		{
			object argument = null;
			foreach (Component c in GetComponents<Component>())
			{
				MethodInfo m = FindMethod(c.GetType(), e.function);
				if (m == null) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1)
				{
					Type t = ps[0].ParameterType;
					if (t == typeof(int)) argument = e.intParameter;
					else if (t == typeof(float)) argument = e.floatParameter;
					else if (t == typeof(string)) argument = e.stringParameter ?? "";
					else if (t == typeof(bool)) argument = e.intParameter != 0;
				}
				break;
			}
			gameObject.SendMessage(e.function, argument, SendMessageOptions.DontRequireReceiver);
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1) return m;
				}
			}
			return null;
		}

		bool HasMoveReceiver()
		{
			foreach (Component c in GetComponents<Component>())
			{
				if (c is Animator) continue;
				Type type = c.GetType();
				bool has;
				lock (movesItself)
				{
					if (!movesItself.TryGetValue(type, out has))
					{
						MethodInfo m = FindMethod(type, "OnAnimatorMove");
						has = m != null && m.GetParameters().Length == 0;
						movesItself[type] = has;
					}
				}
				if (has) return true;
			}
			return false;
		}

		// Plain root motion: forward by AxisZ at the move (or run) speed, turning by AxisX, scaled by speed and the body's size.
		void StepRootMotion(float dt)
		{
			Transform t = transform;
			if (!m_ApplyRootMotion)
			{
				m_DeltaPosition = Vector3.zero;
				m_DeltaRotation = Quaternion.identity;
				m_RootPosition = t.position;
				m_RootRotation = t.rotation;
				return;
			}
			// A state whose clip stands still ("rootMotion": false) gives no motion, whatever the axes say.
			bool moves = current == null || current.rootMotion;
			float axisX = moves ? GetFloat(axisXHash) : 0f;
			float axisZ = moves ? Math.Max(0f, GetFloat(axisZHash)) : 0f;
			float forward = GetBool(runHash) ? rootRunSpeed : rootMoveSpeed;
			float scale = Math.Abs(t.lossyScale.x);
			m_DeltaRotation = Quaternion.Euler(0f, axisX * rootTurnSpeed * m_Speed * dt, 0f);
			m_DeltaPosition = t.rotation * new Vector3(0f, 0f, axisZ * forward * m_Speed * dt * scale);
			m_RootPosition = t.position + m_DeltaPosition;
			m_RootRotation = t.rotation * m_DeltaRotation;
			if (HasMoveReceiver())
			{
				gameObject.SendMessage("OnAnimatorMove", null, SendMessageOptions.DontRequireReceiver);
				return;
			}
			t.rotation = m_RootRotation;
			CharacterController body = GetComponent<CharacterController>();
			// A body above the ground plane drops under gravity, as the engine's physics would let it.
			if (body != null && body.enabled) body.Move(body.isGrounded ? m_DeltaPosition : m_DeltaPosition + Physics.gravity * dt);
			else t.position = m_RootPosition;
		}
	}
}
