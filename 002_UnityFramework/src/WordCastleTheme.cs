/*
 * Recommended album entry with Chinese and English names, update info, and a cached cover texture.
 */
using UnityEngine;
using UnityFramework;


/// <summary>
/// 绘本课_推荐专辑
/// </summary>
public class WordCastleTheme:RecommendInfo
{
    public string ThemeNameCn;

    public string ThemeNameEn;

    private Texture2D cacheTexture;
    public Texture2D CacheTexture { get { return cacheTexture; } }

    public int UpdateCount;

    public string UpdateTime;

    /// <summary>
    /// Only the first texture is kept. Once one is cached, a new non-null picture is ignored, and
    /// only null clears the cache.
    /// </summary>
    public void SetCacheTexture( Texture2D pic)
    {
        if (cacheTexture == null)
        {
            cacheTexture = pic;
        }
        else
        {
            Debug.Log("已有缓存图片");
            if (pic == null)
            {
                cacheTexture = pic;
            }
        }
    }
}
