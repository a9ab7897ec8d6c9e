/*
 * Declares group post status and verification type enums, explicitly numbered.
 */
namespace Spaces.Group
{
	public enum GroupPostStatus
	{
		None = 1
	}

	public enum GroupVerifyType
	{
		Public = 1,
		VIP	= 8
	}
}
