/*
 * Places an image just past a line of UI text. The text's rendered width is summed glyph by glyph,
 * and the image is moved horizontally to half that width while keeping the vertical position it
 * had at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdaptAccordingTextLength : MonoBehaviour
{

    public Text text;
    public Image image;
    private readonly float _textWidthMax = 550;
    private float _textWidth = 0;
    private float _imgHeight = 0;
    private void Start()
    {
        _imgHeight = image.GetComponent<RectTransform>().anchoredPosition.y;
    }
    public void AdaptImage()
    {
        Font tempFont = this.text.font; //获取字体文件
        if (tempFont != null)
        {
            // Glyphs must be in the font texture at this size before GetCharacterInfo can report
            // their advance.
            tempFont.RequestCharactersInTexture(text.text, text.fontSize); //将字符串中的字加入对应的buffer高速缓存
            _textWidth = 0;
            //这里必须用单个字符，因为用字符串无法获取info
            for (int i = 0; i < text.text.Length; i++)
            {
                CharacterInfo info;  //每一个字符及其属性
                tempFont.GetCharacterInfo(text.text[i], out info, text.fontSize); //获取字符在对应字体和尺寸中的属性
                _textWidth += info.advance;
            }
            // Example: advances summing to 300 put the image at x = 150, while a total of 600 is
            // over 550 and leaves the image where it was.
            if(_textWidth <= _textWidthMax) {
                image.rectTransform.anchoredPosition = new Vector2(_textWidth * 0.5f, _imgHeight);
            }
        }
    }
}
