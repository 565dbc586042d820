namespace Valrolia.Controllers.UIData
{
    using I2.Loc;
    using UnityEngine;

    /// <summary>
    /// Contains the text contend of the info quiz.
    /// </summary>
    [System.Serializable]
    public class InfoPageData
    {
        /// <summary>Titel of the info screen. Text version Localazable.</summary>
        public LocalizedString title;

        /// <summary>Body text of the info screen. Composed of different paragraph objects.</summary>
        public Paragraph[] paragraphs;


    }
}
