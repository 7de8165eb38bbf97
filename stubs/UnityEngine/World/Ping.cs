// Stand-in for Unity's UnityEngine.Ping: a real ICMP echo through System.Net.NetworkInformation.Ping.
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class Ping
	{
		private readonly string m_Ip;
		private volatile bool done;
		private volatile int m_Time = -1;

		// Without a reply isDone stays false and time stays -1.
		public Ping(string address)
		{
			m_Ip = address;
			Task.Run(async () =>
			{
				try
				{
					using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
					{
						System.Net.NetworkInformation.PingReply reply = await ping.SendPingAsync(address, 5000);
						if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
						{
							m_Time = (int)reply.RoundtripTime;
							done = true;
						}
					}
				}
				catch (System.Exception)
				{
				}
			});
		}

		public bool isDone { get { return done; } }
		public int time { get { return m_Time; } }
		public string ip { get { return m_Ip; } }

		public void DestroyPing() { }
	}
}
