// Part of the UNet stand-in: writes and reads values field by field, as the code UNet's weaver generates for messages, SyncVars and remote calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
	internal static class FieldSerializer
	{
		static readonly Dictionary<Type, FieldInfo[]> publicFields = new Dictionary<Type, FieldInfo[]>();

		// Public instance fields, base classes first, each class in declaration order.
		internal static FieldInfo[] PublicFields(Type type)
		{
			FieldInfo[] fields;
			if (publicFields.TryGetValue(type, out fields))
				return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(MessageBase); t = t.BaseType)
			{
				list.InsertRange(0, t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
					.Where(f => (f.Attributes & FieldAttributes.NotSerialized) == 0)
					.OrderBy(f => f.MetadataToken));
			}
			fields = list.ToArray();
			publicFields[type] = fields;
			return fields;
		}

		internal static void WriteFields(NetworkWriter writer, object obj)
		{
			foreach (FieldInfo field in PublicFields(obj.GetType()))
				Write(writer, field.FieldType, field.GetValue(obj));
		}

		internal static void ReadFields(NetworkReader reader, object obj)
		{
			foreach (FieldInfo field in PublicFields(obj.GetType()))
				field.SetValue(obj, Read(reader, field.FieldType, field.GetValue(obj)));
		}

		internal static Type SyncListElementType(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SyncList<>))
					return t.GetGenericArguments()[0];
			}
			return null;
		}

		static Type ListElementType(Type type)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return type.GetGenericArguments()[0];
			return null;
		}

		internal static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (type.IsEnum)
				return Enum.ToObject(type, value);
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
				return System.Convert.ChangeType(value, type);
			return value;
		}

		internal static void Write(NetworkWriter w, Type type, object value)
		{
			if (type.IsEnum)
			{
				Type underlying = Enum.GetUnderlyingType(type);
				Write(w, underlying, System.Convert.ChangeType(value, underlying));
				return;
			}
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: w.Write((bool)value); return;
				case TypeCode.Byte: w.Write((byte)value); return;
				case TypeCode.SByte: w.Write((sbyte)value); return;
				case TypeCode.Char: w.Write((char)value); return;
				case TypeCode.Int16: w.Write((short)value); return;
				case TypeCode.UInt16: w.Write((ushort)value); return;
				case TypeCode.Int32: w.Write((int)value); return;
				case TypeCode.UInt32: w.Write((uint)value); return;
				case TypeCode.Int64: w.Write((long)value); return;
				case TypeCode.UInt64: w.Write((ulong)value); return;
				case TypeCode.Single: w.Write((float)value); return;
				case TypeCode.Double: w.Write((double)value); return;
				case TypeCode.String: w.Write((string)value); return;
			}
			if (type == typeof(Vector2)) { w.Write((Vector2)value); return; }
			if (type == typeof(Vector3)) { w.Write((Vector3)value); return; }
			if (type == typeof(Quaternion)) { w.Write((Quaternion)value); return; }
			if (type == typeof(Color)) { w.Write((Color)value); return; }
			if (type == typeof(NetworkInstanceId)) { w.Write((NetworkInstanceId)value); return; }
			if (type == typeof(GameObject)) { w.Write((GameObject)value); return; }
			if (typeof(Component).IsAssignableFrom(type))
			{
				var component = (Component)value;
				w.Write(component == null ? null : component.gameObject);
				return;
			}
			// Other engine objects write nothing and read back as null here, where UNet's weaver
			// stops the build on a type it cannot serialize.
			if (typeof(Object).IsAssignableFrom(type))
				return;
			Type element = type.IsArray ? type.GetElementType() : (ListElementType(type) ?? SyncListElementType(type));
			if (element != null)
			{
				var items = value as IList ?? (value == null ? null : ((IEnumerable)value).Cast<object>().ToList());
				int count = items == null ? 0 : items.Count;
				w.WritePackedUInt32((uint)count);
				for (int i = 0; i < count; i++)
					Write(w, element, items[i]);
				return;
			}
			if (!type.IsValueType)
			{
				w.Write(value != null);
				if (value == null)
					return;
			}
			if (value is MessageBase)
				((MessageBase)value).Serialize(w);
			else
				WriteFields(w, value);
		}

		// existing: the current value, which a SyncList is read into.
		internal static object Read(NetworkReader r, Type type, object existing = null)
		{
			if (type.IsEnum)
				return Enum.ToObject(type, Read(r, Enum.GetUnderlyingType(type)));
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return r.ReadBoolean();
				case TypeCode.Byte: return r.ReadByte();
				case TypeCode.SByte: return r.ReadSByte();
				case TypeCode.Char: return r.ReadChar();
				case TypeCode.Int16: return r.ReadInt16();
				case TypeCode.UInt16: return r.ReadUInt16();
				case TypeCode.Int32: return r.ReadInt32();
				case TypeCode.UInt32: return r.ReadUInt32();
				case TypeCode.Int64: return r.ReadInt64();
				case TypeCode.UInt64: return r.ReadUInt64();
				case TypeCode.Single: return r.ReadSingle();
				case TypeCode.Double: return r.ReadDouble();
				case TypeCode.String: return r.ReadString();
			}
			if (type == typeof(Vector2)) return r.ReadVector2();
			if (type == typeof(Vector3)) return r.ReadVector3();
			if (type == typeof(Quaternion)) return r.ReadQuaternion();
			if (type == typeof(Color)) return r.ReadColor();
			if (type == typeof(NetworkInstanceId)) return r.ReadNetworkId();
			if (type == typeof(GameObject)) return r.ReadGameObject();
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = r.ReadGameObject();
				return go == null ? null : go.GetComponent(type);
			}
			if (typeof(Object).IsAssignableFrom(type))
				return null;
			if (type.IsArray)
			{
				int count = (int)r.ReadPackedUInt32();
				Array array = Array.CreateInstance(type.GetElementType(), count);
				for (int i = 0; i < count; i++)
					array.SetValue(Read(r, type.GetElementType()), i);
				return array;
			}
			Type element = ListElementType(type);
			Type syncElement = element == null ? SyncListElementType(type) : null;
			if (element != null || syncElement != null)
			{
				int count = (int)r.ReadPackedUInt32();
				var values = new object[count];
				for (int i = 0; i < count; i++)
					values[i] = Read(r, element ?? syncElement);
				if (syncElement != null && existing != null)
				{
					((ISyncList)existing).SetItems(values);
					return existing;
				}
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in values)
					list.Add(item);
				return list;
			}
			if (!type.IsValueType && !r.ReadBoolean())
				return null;
			object obj = Activator.CreateInstance(type, true);
			if (obj is MessageBase)
				((MessageBase)obj).Deserialize(r);
			else
				ReadFields(r, obj);
			return obj;
		}
	}
}
