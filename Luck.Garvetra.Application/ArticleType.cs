namespace Luck.Garvetra.Application
{
    /// <summary>ArticleType of a reply material (wx_replymaterial): 0 a single article, 1 the main article of several.</summary>
    public enum ArticleType
    {
        MainArticle = 1
    }
}
