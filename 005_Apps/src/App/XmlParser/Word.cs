namespace App.XmlParser
{
    /// <summary>A word of an expression: where it starts in the text and how long it is.</summary>
    public class Word
    {
        public int StartIndex { get; set; }

        public int Length { get; set; }
    }
}
