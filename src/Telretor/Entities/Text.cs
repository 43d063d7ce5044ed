namespace Telretor.Entities
{
    /// <summary>
    /// Writes numbers and strings into the text on its object.
    /// </summary>
    public class Text : Node
    {
        public void SetData(long value)
        {
            SetText(value.ToString());
        }

        public void SetText(string text)
        {
            GetComponent<UnityEngine.UI.Text>().text = text;
        }
    }
}
