// Stand-in for UNet's UnityEngine.Networking.MessageBase; without an override the public fields are written in declaration order, as UNet's weaver does.
namespace UnityEngine.Networking
{
	public abstract class MessageBase
	{
		public virtual void Deserialize(NetworkReader reader)
		{
			FieldSerializer.ReadFields(reader, this);
		}

		public virtual void Serialize(NetworkWriter writer)
		{
			FieldSerializer.WriteFields(writer, this);
		}
	}
}
