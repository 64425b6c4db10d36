/*
 * Lays out text with inline sprites inside this RectTransform. SetText splits the string on
 * localized head and end tags, turns each tagged part into a sprite and each plain part into Text
 * objects, and places them left to right, wrapping to new lines until the box height runs out.
 * m_startPos is the shared cursor that AddImage, AddText and ChangeLine advance. Image and Text
 * objects are pooled in lists and reused after Reset hides them. Init must run before SetText
 * because it reads the tags and sizes and creates the parent that holds all pieces; Align then
 * shifts that parent sideways.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///  文本和图片的混排
///  文本 <textImage>图片类型ID或者图片名称</textImage> 文本
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class TextWithImageHelper : MonoBehaviour
{
    [SerializeField]
    private Color m_font_color = Color.black;
    [SerializeField]
    private int m_fontSize;
    [SerializeField]
    private int m_imageSize;
    /// <summary>
    /// Extra gap added to the font size to get the line step: with size 20 and span 4, each new
    /// line moves down 24.
    /// </summary>
    [SerializeField]
    private float m_LineSpan;
    [SerializeField]
    private string m_text;

    [SerializeField]
    private Font m_font;

    /// <summary>
    /// Each inline image loads a material from this folder, named after its sprite's texture.
    /// </summary>
    const string MATERIAL_PATH = "UITexture/";

    private List<Image> m_lstImage = new List<Image>();
    private List<Text> m_lstText = new List<Text>();
    #region Privatefield

    #region 读表

    /// <summary> 图片对象或文字长装载tag头 </summary>
    private string m_textImage_head;
    /// <summary> 图片对象或文字长装载tag尾 </summary>
    private string m_textImage_end;
    #endregion

    /// <summary> 图片计数器 </summary>
    private int m_curImageCount;
    /// <summary> 文字计数器 </summary>
    private int m_curTextCount;
    /// <summary> 图片或文字排列坐标 </summary>
    private Vector2 m_startPos;

    private RectTransform rectTrans;

    /// <summary> 文字高度 </summary>
    private float m_TextHeight;
    /// <summary> 行高 </summary>
    private float m_LineHeight;
    /// <summary>挂载图片和文字父物体</summary>
    private GameObject m_parent;

    #endregion

    private bool isInit;

    void Start()
    {
        Init();
    }
    public void Init()
    {
        // Stops Start from running Init again after a direct call, which would create a second
        // parent object.
        if (isInit)
            return;

        isInit = true;
        rectTrans = GetComponent<RectTransform>();
        m_textImage_head = TextLocalization.Localize("textImage_head");
        m_textImage_end = TextLocalization.Localize("textImage_end");
        // Text boxes are 1.25 font sizes tall, e.g. 25 for size 20, while lines are spaced by
        // m_LineHeight.
        m_TextHeight = m_fontSize * 1.25f;
        m_LineHeight = m_fontSize + m_LineSpan;

        AddParent();
        if (!string.IsNullOrEmpty(m_text))
        {
            SetText(m_text);
        }
    }

    /// <summary>
    /// 调整位置
    /// </summary>
    private void AddParent()
    {

        m_parent = new GameObject("parent");
        m_parent.transform.SetParent(transform);
        RectTransform tran = m_parent.AddComponent<RectTransform>();
        m_parent.transform.localScale = Vector3.one;
        m_parent.transform.localRotation = Quaternion.identity;
        m_parent.transform.localPosition = Vector3.zero;
        // Anchoring the parent and every child to the top-left corner makes x count right from 0
        // and y count down into negative values.
        tran.anchorMin = new Vector2(0.0f, 1);
        tran.anchorMax = new Vector2(0.0f, 1);
        tran.pivot = new Vector2(0.0f, 1);
        tran.anchoredPosition = Vector3.zero;
    }

    /// <summary>
    /// 改变排列方式
    /// </summary>
    public void Align(TextAlignment align)
    {
        RectTransform rect_parent = m_parent.GetComponent<RectTransform>();
        if (align == TextAlignment.Left)
        {
            Vector3 _pos = rect_parent.localPosition;
            _pos.x = _homePostion.x;
            rect_parent.localPosition = _pos;
        }
        else
        {
            // Center and right alignment need the total width of all active pieces. If that width
            // fills the box or exceeds it, the position is left unchanged.
            float distance = 0;
            for (int i = 0; i < m_lstImage.Count; i++)
            {
                if (m_lstImage[i].gameObject.activeSelf)
                {
                    distance += m_lstImage[i].preferredWidth;
                }
            }
            for (int i = 0; i < m_lstText.Count; i++)
            {
                if (m_lstText[i].gameObject.activeSelf)
                {
                    distance += m_lstText[i].preferredWidth;
                }
            }
            RectTransform rect = GetComponent<RectTransform>();
            if (distance < rect.rect.width)
            {
                if (align == TextAlignment.Center)
                {
                    Vector3 _pos = rect_parent.localPosition;
                    // Example: with a box 300 wide and content 200 wide, centering shifts the
                    // parent 50 right of its home position, and right alignment shifts it 100.
                    _pos.x = _homePostion.x + (rect.rect.width - distance) / 2;
                    rect_parent.localPosition = _pos;
                }
                else
                {
                    Vector3 _pos = rect_parent.localPosition;
                    _pos.x = _homePostion.x + rect.rect.width - distance;
                    rect_parent.localPosition = _pos;
                }
            }
        }
    }

    #region 图片相关

    private Sprite GetSprite(string str)
    {
        if (str.Equals("coin"))
        {
            return SpriteHelper.GetCoinSprite();
        }
        if (str.Equals("diamond"))
        {
            return SpriteHelper.GetDiamondSprite();
        }
        if (str.Equals("strength"))
        {
            return SpriteHelper.GetStrengthSprite();
        }

        if (str.Equals("exp"))
        {
            return SpriteHelper.GetExpSprite();
        }

        if (str.Equals("honor"))
        {
            return SpriteHelper.GetHonorSprite();
        }

        // A tag that names none of the currencies above is read as an item id. Anything else gives
        // null, and AddImage then skips it.
        int int_str = -1;
        if (int.TryParse(str, out int_str))
        {
            return SpriteHelper.GetItemSprite(ItemManager.Instance.GetItemConfig(int_str));
        }

        return null;
    }
    #endregion

    /// <summary>
    /// 设置文本和图片
    /// </summary>
    public void SetText(string context)
    {
        Reset();

        // Splitting on the head tag gives pieces that either hold plain text with no end tag, or
        // start with an image key, then the end tag, then text. For example, if the tags were <a>
        // and </a>, 'Cost <a>coin</a> 5' would give 'Cost ' and 'coin</a> 5'.
        string[] textImage = context.Split(new string[] { m_textImage_head }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < textImage.Length; i++)
        {
            int indexOf = textImage[i].IndexOf(m_textImage_end);
            if (indexOf == -1)
            {
                if (!AddText(textImage[i]))
                {
                    // False means the box height is full, so the rest of the string is dropped.
                    break;
                }
                continue;
            }

            if (!AddImage(textImage[i].Substring(0, indexOf)))
            {
                break;
            }

            if (indexOf < textImage[i].Length - 1 && !AddText(textImage[i].Substring(indexOf + m_textImage_end.Length)))
            {
                break;
            }
        }

        RectTransform rect = m_parent.GetComponent<RectTransform>();
        // Moves the block down to centre it vertically. m_startPos.y is the last line's offset (0
        // or negative), so with box height 100, font 20 and one line the parent moves down (100 +
        // 0 - 20) / 2 = 40.
        rect.anchoredPosition -= new Vector2(0, (rectTrans.sizeDelta.y + m_startPos.y - m_fontSize) / 2);

        // Saved as the left-aligned position that Align measures from.
        _homePostion = rect.localPosition;
    }

    private Vector3 _homePostion;
    private void Reset()
    {
        if (m_parent == null)
        {
            return;
        }

        // Sends layout back to the top-left start and hides every pooled object, which stays in
        // its list for reuse.
        m_parent.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        m_curImageCount = 0;
        m_curTextCount = 0;
        m_startPos = Vector2.zero;

        for (int i = 0; i < m_lstImage.Count; i++)
        {
            m_lstImage[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < m_lstText.Count; i++)
        {
            m_lstText[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 添加图片
    /// </summary>
    /// <param name="str"> key 或则 图片名称</param>
    /// <returns> 是否可以继续添加</returns>
    private bool AddImage(string str)
    {
        return AddImage(GetSprite(str));
    }

    /// <summary>
    /// 换行
    /// </summary>
    private bool ChangeLine()
    {
        // Refuses a new line when its bottom would pass the box height. With height 60, line step
        // 24 and font 20, the first wrap needs 44 and succeeds; the second needs 68 and fails.
        if (Mathf.Abs(m_startPos.y - m_LineHeight - m_fontSize) > rectTrans.sizeDelta.y)
        {
            return false;
        }
        m_startPos = new Vector2(0, m_startPos.y - m_LineHeight);
        return true;
    }

    /// <summary>
    /// 添加图片
    /// </summary>
    private bool AddImage(Sprite sprite)
    {
        if (sprite == null)
        {
            return true;
        }

        // An image that would cross the right edge moves to the next line first, and layout stops
        // if no line is left.
        if (m_startPos.x + m_imageSize > rectTrans.sizeDelta.x)
        {
            if (!ChangeLine())
            {
                return false;
            }
        }
        Image image = null;

        // A new Image is created only when every pooled one is already in use in this pass.
        if (m_curImageCount >= m_lstImage.Count)
        {
            GameObject go_image = new GameObject("Image");
            image = go_image.AddComponent<Image>();
            go_image.transform.SetParent(m_parent.transform);
            go_image.transform.localScale = Vector3.one;
            go_image.transform.localRotation = Quaternion.identity;
            go_image.transform.localPosition = Vector3.zero;

            m_lstImage.Add(image);
        }
        else
        {
            image = m_lstImage[m_curImageCount];
            image.gameObject.SetActive(true);
        }
        m_curImageCount++;

        SpriteHelper.SetImageRawRate(new Vector2(m_imageSize, m_imageSize), image, sprite);
        //图片坐标
        RectTransform imageRectTransform = image.GetComponent<RectTransform>();
        image.sprite = sprite;
        image.material = Resources.Load<Material>(MATERIAL_PATH + sprite.texture.name);
        imageRectTransform.anchorMin = new Vector2(0.0f, 1);
        imageRectTransform.anchorMax = new Vector2(0.0f, 1);
        imageRectTransform.pivot = new Vector2(0.0f, 1);
        // Offset upward by half the difference between image height and font size, so a 30-high
        // image with font 20 sits 5 above the line top.
        imageRectTransform.anchoredPosition = new Vector2(m_startPos.x, m_startPos.y + (image.rectTransform.sizeDelta.y - m_fontSize) * 0.5f);
        m_startPos += new Vector2(image.rectTransform.sizeDelta.x, 0);
        return true;
    }

    private class elemType
    {
        public bool isText;
        public string context;
    }

    /// <summary>
    /// 设置文本
    /// </summary>
    private int SetText(Text text, string context)
    {
        // Sums each character's advance until the next one would pass the space left on this line,
        // and returns how many fit. With 100 left and advances of 30, three fit. The characters
        // are first requested in the font texture so their info is available at this size.
        float remainSpace = rectTrans.sizeDelta.x - m_startPos.x;
        //显示新字符
		m_font.RequestCharactersInTexture(context, m_fontSize, FontStyle.Normal);
        char[] chars = context.ToCharArray();
        float width = 0;
        for (int i = 0; i < chars.Length; i++)
        {
            CharacterInfo charInfo;
            m_font.GetCharacterInfo(chars[i], out charInfo, m_fontSize);
            if (width + charInfo.advance > remainSpace)
            {
                text.rectTransform.sizeDelta = new Vector2(width, m_TextHeight);
                text.text = new string(chars, 0, i);
                m_startPos += new Vector2(width, 0);
                return i;
            }
            width += charInfo.advance;
        }
        text.rectTransform.sizeDelta = new Vector2(width, m_TextHeight);
        text.text = new string(chars);
        m_startPos += new Vector2(width, 0);
        return chars.Length;
    }

    /// <summary>
    /// 添加文本
    /// </summary>
    private bool AddText(string context)
    {
        // Text needs room for at least one font-size-wide character on this line; otherwise it
        // wraps first.
        if (m_startPos.x + m_fontSize > rectTrans.sizeDelta.x)
        {
            if (!ChangeLine())
            {
                return false;
            }
        }

        Text text = null;

        if (m_curTextCount >= m_lstText.Count)
        {
            GameObject go_text = new GameObject("Text");
            text = go_text.AddComponent<Text>();
            go_text.transform.SetParent(m_parent.transform);
            go_text.transform.localScale = Vector3.one;
            go_text.transform.localRotation = Quaternion.identity;
            go_text.transform.localPosition = Vector3.zero;

            text.alignment = TextAnchor.MiddleLeft;
            text.fontStyle = FontStyle.Normal;
            text.font = m_font;
            text.fontSize = m_fontSize;

            text.color = m_font_color;
            m_lstText.Add(text);
        }
        else
        {
            text = m_lstText[m_curTextCount];
        }
        m_curTextCount++;

        text.gameObject.SetActive(true);
        //文字坐标
        RectTransform textRectTransform = text.rectTransform;
        textRectTransform.anchorMin = new Vector2(0.0f, 1);
        textRectTransform.anchorMax = new Vector2(0.0f, 1);
        textRectTransform.pivot = new Vector2(0.0f, 1);
        // Text boxes are 1.25 font sizes tall, so this raises each one by an eighth of the font
        // size to line up with the row.
        textRectTransform.anchoredPosition = new Vector2(m_startPos.x, m_startPos.y + (m_TextHeight - m_fontSize) / 2);

        int indexChar = SetText(text, context);
        if (indexChar == -1)
        {
            return false;
        }
        // Characters that did not fit go through a recursive call, which wraps to a new line or
        // returns false when the box is full.
        if (context.Length > indexChar)
        {
            return AddText(context.Substring(indexChar));
        }
        return true;
    }
}
