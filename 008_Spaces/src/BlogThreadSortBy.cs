/// <summary>
/// Declared outside any namespace. The default value, 0, is MostRecent.
/// </summary>
public enum BlogThreadSortBy
{
    MostRecent = 0,
    MostViewed = 1,
    MostComments = 2,
    TotalViews = MostViewed,
    TotalReplies = MostComments,
}
