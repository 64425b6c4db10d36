// Part of the Unity engine stand-in: a text entry field.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField]
        protected string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
