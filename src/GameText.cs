/// <summary>
/// Unity rich text of a text in a size and color.
/// </summary>
public class GameText {
    private string m_message;

    public GameText(string text, int size, string color) {
        m_message = string.Format("<size={0}><color={1}>{2}</color></size>", size, color, text);
    }

    public string Message {
        get {
            return m_message;
        }
    }
}
