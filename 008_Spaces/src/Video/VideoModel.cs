/*
 * Declares video enums for protocol, sort key, source and audit status, all explicitly numbered.
 */
namespace Spaces.Video
{
	public enum ProtocolType
	{
		Http = 1,
		FTP = 2
	}

	public enum SortVideosBy
	{
		DateCreated = 0,
		Account = 1,
		Name = 2,
		ReplyCount = 3,
		Hits = 4
	}

	public enum SourceType
	{
		MySelf = 1,
		Quote = 2
	}

	public enum VideoStatus
	{
		WaitAudit = 0,
		Normal = 1
	}
}
