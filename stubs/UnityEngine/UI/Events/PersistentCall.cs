// Stand-in for Unity's UnityEngine.Events.PersistentCall, a listener that a view declares (plain, no engine).
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	[Serializable]
	internal class PersistentCall
	{
		public Object target;
		public string methodName;
		public bool hasArgument;
		public Object objectArgument;
		public string argument;

		public PersistentCall()
		{
		}

		public PersistentCall(Object target, string methodName, object argument)
		{
			this.target = target;
			this.methodName = methodName;
			hasArgument = argument != null;
			// Unity keeps the argument in a typed slot. Here any non-Object argument is stored as
			// invariant text and parsed back by ConvertText when called.
			if (argument is Object obj)
				objectArgument = obj;
			else if (argument != null)
				this.argument = Convert.ToString(argument, CultureInfo.InvariantCulture);
		}

		public void Invoke(object[] eventArgs)
		{
			if (target == null)
				return;
			// The method is looked up by name at call time and may take zero or one parameter,
			// while Unity binds a persistent call to one fixed signature.
			MethodInfo method = FindMethod(target.GetType(), hasArgument || eventArgs.Length == 1 ? 1 : 0);
			if (method == null) {
				Debug.LogWarning("UnityEvent: no method " + methodName + " on " + target.GetType().Name);
				return;
			}
			var parameters = method.GetParameters();
			object[] args = parameters.Length == 0 ? Array.Empty<object>() : new[] { Argument(parameters[0].ParameterType, eventArgs) };
			try {
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		private MethodInfo FindMethod(Type type, int preferredCount)
		{
			MethodInfo other = null;
			for (; type != null; type = type.BaseType) {
				foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (method.Name != methodName || method.GetParameters().Length > 1)
						continue;
					if (method.GetParameters().Length == preferredCount)
						return method;
					other ??= method;
				}
			}
			return other;
		}

		private object Argument(Type type, object[] eventArgs)
		{
			if (hasArgument) {
				if (objectArgument is not null || typeof(Object).IsAssignableFrom(type))
					return objectArgument;
				return ConvertText(argument, type);
			}
			if (eventArgs.Length == 1) {
				object value = eventArgs[0];
				if (value == null || type.IsInstanceOfType(value))
					return value;
				return ConvertText(Convert.ToString(value, CultureInfo.InvariantCulture), type);
			}
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		private static object ConvertText(string text, Type type)
		{
			if (type == typeof(string) || type == typeof(object))
				return text;
			if (type.IsEnum)
				return Enum.Parse(type, text, true);
			if (type == typeof(bool))
				return text == "1" || (text != "0" && bool.Parse(text));
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
