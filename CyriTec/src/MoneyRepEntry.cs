/*
 * Displays one money or reputation change. The value text is shown in its color, one of three
 * symbol images is highlighted by the entry's sign type while the others are greyed, and a cause
 * label is looked up from the event name.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyRepEntry : GARRETRAMonoBehaviour
{
    public class Data
    {
        public enum SpriteType { Positive, Neutral, Negative }

        public string value;
        public string cause;
        public Color color;
        public SpriteType spriteType;

        /// <summary>
        /// The cause is stored as the event's name, and this constructor leaves spriteType at
        /// Positive, the enum's default value.
        /// </summary>
        public Data(string value, Company.TickData.Event cause, Color color) {
            this.value = value;
            this.cause = cause.ToString();
            this.color = color;
        }

        public Data(string value, Company.TickData.Event cause, Color color, SpriteType spriteType)
            : this(value, cause, color)
        {
            this.spriteType = spriteType;
        }
    }

    [SerializeField]
    Text value;
    [SerializeField]
    Image symbolPos;
    [SerializeField]
    Image symbolNeu;
    [SerializeField]
    Image symbolNeg;
    [SerializeField]
    Text cause;

    [SerializeField]
    Color deactiveColor = Color.gray;


    public void fill(Data entry)
    {
        if (value)
        {
            value.text = entry.value;
            value.color = entry.color;
        }

        Image symbol = entry.spriteType==Data.SpriteType.Positive ? symbolPos : (entry.spriteType==Data.SpriteType.Neutral ? symbolNeu : symbolNeg);

        // Every symbol is reset to deactiveColor first, so only the chosen one carries the entry
        // color.
        if (symbolPos)
            symbolPos.color = deactiveColor;
        if (symbolNeg)
            symbolNeg.color = deactiveColor;
        if (symbolNeu)
            symbolNeu.color = deactiveColor;

        if (symbol)
            symbol.color = entry.color;

        cause.text = Language.Get("ui_tickevent_"+entry.cause);
    }
}
