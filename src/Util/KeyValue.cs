/*
 * A mutable pair that holds a key K and a value V.
 */
using UnityEngine;

namespace Util
{
	public class KeyValue<Key, Value>
	{
		public KeyValue()
		{
		}
		public KeyValue(Key key, Value value)
		{
			K = key;
			V = value;
		}
		public Key K { get; set; }
		public Value V { get; set; }
	}
}
