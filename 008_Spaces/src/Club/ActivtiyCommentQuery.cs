namespace Spaces.Club
{
    /// <summary>
    /// Activity Comment查询参数
    /// </summary>
    public class ActivtiyCommentQuery
    {
        /// <summary>
        /// The class declares no members, so an instance carries no query values.
        /// </summary>
        public ActivtiyCommentQuery()
        { }

    }
}
