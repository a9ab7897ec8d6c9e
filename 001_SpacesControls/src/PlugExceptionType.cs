/*
 * Numbered reasons a plug-in fails validation, starting at 1 so that the default value 0 matches
 * no member.
 */
namespace Spaces.Controls
{
	public enum PlugExceptionType
	{	
		PlugDisplayNameNotFound = 1,
		PlugDescriptionNotFound = 2,
		PlugTitleNotFound = 3,
		PlugNotValid = 4
	}
}
