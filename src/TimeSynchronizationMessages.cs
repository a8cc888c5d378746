/*
 * Defines the two messages of the clock synchronization exchange and the sample built from each
 * reply. The request carries the sender's local send time. The response echoes that time along
 * with the responder's network time, so the sender can compute the round-trip latency and the
 * clock offset.
 */
#region Header


using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Messaging;

using UnityEngine;

#endregion

/// <summary>
/// ID 400 is the value NetworkManager switches on to recognize a request; the response uses 401.
/// </summary>
public class TimeSynchronizationRequestMessage : Message
{
	public TimeSynchronizationRequestMessage()
		: base((short)400)
	{
	}

	public TimeSynchronizationRequestMessage(double sendTime)
		: base((short)400)
	{
		this.SendTime = sendTime;
	}

	public double SendTime { get; set; }

	/// <summary>
	/// Fields are written after the base message data and must be read back in the same order in
	/// Unpack.
	/// </summary>
	protected override void Pack(BinaryWriter writer)
	{
		base.Pack(writer);

		writer.Write(SendTime);
	}

	protected override void Unpack(BinaryReader reader)
	{
		base.Unpack(reader);

		SendTime = reader.ReadDouble();
	}
}

public class TimeSynchronizationResponseMessage : Message
{
	public TimeSynchronizationResponseMessage()
		: base((short)401)
	{
	}

	public TimeSynchronizationResponseMessage(double sendTime, double replyTime)
		: base((short)401)
	{
		this.SendTime = sendTime;
		this.ReplyTime = replyTime;
	}

	public double ReplyTime { get; set; }
	
    public double SendTime { get; set; }

  	protected override void Pack(BinaryWriter writer)
	{
		base.Pack(writer);

		writer.Write(SendTime);
		writer.Write(ReplyTime);
	}

	protected override void Unpack(BinaryReader reader)
	{
		base.Unpack(reader);

		SendTime = reader.ReadDouble();
		ReplyTime = reader.ReadDouble();
	}
}

internal struct TimeSynchronizationSample
{
    public double Latency;
    public double DeltaTime;

    /// <summary>
    /// The offset parameter is stored as DeltaTime, the local-minus-network clock difference
    /// computed from one reply.
    /// </summary>
    public TimeSynchronizationSample(double latency, double offset)
    {
        this.Latency = latency;
        this.DeltaTime = offset;
    }
}
