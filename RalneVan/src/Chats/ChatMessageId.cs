/*
 * Identifies a chat message by a wrapped Guid, comparing, hashing and printing through that Guid.
 */
using System;

namespace RalneVan.Chats
{
	[Serializable]
	public class ChatMessageId : IComparable<ChatMessageId>
	{
		private readonly Guid _id;

		public int CompareTo(ChatMessageId other)
		{
			// A null other counts as lower, so this id sorts after null.
			return !ReferenceEquals(other, null) ? _id.CompareTo(other._id) : 1;
		}

		public override bool Equals(object obj)
		{
			var cplx = obj as ChatMessageId;
			return !ReferenceEquals(cplx, null) ? _id.Equals(cplx._id) : false;
		}

		public override string ToString()
		{
			return _id.ToString();
		}

		public override int GetHashCode()
		{
			return _id.GetHashCode();
		}
	}
}
