// Stand-in for UnityEngine.UI.Text: a string; no layout.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }
}
