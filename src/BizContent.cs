namespace Com.Fenrofen.OpenApi
{
    /// <summary>
    /// Base of every request body; its public fields are serialized to JSON as the biz content.
    /// </summary>
    public class BizContent
    {
    }
}
