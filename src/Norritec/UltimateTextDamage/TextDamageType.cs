/*
 * A serializable entry pairing a key string with a UITextDamage prefab and a pool count, which
 * defaults to 20.
 */
using System;

namespace Norritec.UltimateTextDamage
{
    [Serializable]
    public class TextDamageType
    {
        public string keyType;
        public UITextDamage prefab;
        public int poolCount = 20;
    }
}
