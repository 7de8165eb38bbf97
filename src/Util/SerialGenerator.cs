using UnityEngine;
using UnityEngine.Networking;

namespace Util
{
  // 그냥 n에서 증가하는 int 값을 반환해주는 SerialGenerator
  // 구조로 얻을 수 있는 정보는 아무것도 없다.
  public class SerialGenerator
  {
    /// <summary>
    /// A lazily created, non-thread-safe singleton.
    /// </summary>
    static SerialGenerator instance = null;

    const int maxSerial = int.MaxValue-1;
    int nowSerial = 1;

    public static SerialGenerator Get()
    {
      if(null == instance)
      {
        instance = new SerialGenerator();
      }

      return instance;
    }

    /// <summary>
    /// 다음에 사용할 Unique한 int 값을 얻는다.
    /// </summary>
    public int Next()
    {
      // After maxSerial it wraps back to 1, so values are unique only until the wrap; zero and
      // negative values are never returned.
      if(nowSerial > maxSerial)
      {    
        nowSerial = 1;
      }

      return nowSerial++;
    }
  }
}
