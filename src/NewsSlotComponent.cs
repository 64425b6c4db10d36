using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One page of the news panel.
/// </summary>
public class NewsSlotComponent : MonoBehaviour
{
    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Text m_content;

    [SerializeField]
    private RawImage m_image;

    private GetNews_Down m_news;

    private UIMoveHelper m_moveHelper;

    /// <summary>   Shows the page; its image comes from the resource host.   **/
    public void SetData(GetNews_Down news, UIMoveHelper moveHelper)
    {
        m_news = news;
        m_moveHelper = moveHelper;
        m_title.text = news.title;
        m_content.text = news.content;
        m_image.gameObject.SetActive(false);
        if (!string.IsNullOrEmpty(news.image))
        {
            SpriteHelper.LoadImage(delegate(Texture texture)
            {
                if (m_image != null && texture != null)
                {
                    m_image.gameObject.SetActive(true);
                    m_image.texture = texture;
                }
            }, HClientManager.URL_ACTIVITY_Picture + news.image, "Images", false, true);
        }
    }

    /// <summary>   Page index places the page one helper offset after the previous one.   **/
    public void SetIndex(int index)
    {
        transform.localPosition = m_moveHelper.Offset * index;
    }

    /// <summary>   Sets up the panel's shared detail button and text for this page.   **/
    public void OnSlotShow(GameObject detailButton, Text detailText)
    {
        detailButton.SetActive(!string.IsNullOrEmpty(m_news.detailContent));
        detailText.text = m_news.detailText;
        UIEventListener.Get(detailButton).onClick = delegate
        {
            HUIManager.Instance.ShowHelpPanel(m_news.title, m_news.detailContent);
        };
    }
}
