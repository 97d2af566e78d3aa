/*
 * Defines the exception that Channel.addValue throws when a value reaches a String channel.
 * ChannelSet.addValueToChannelById catches it and marks that channel String in the configuration.
 */
using System;
#region StringChannelException
namespace WELDEZO
{
	internal class StringChannelException : Exception
	{
		public StringChannelException()
		{
		}

		public StringChannelException(string message) : base(message)
		{
		}

		public StringChannelException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected StringChannelException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
}
#endregion
