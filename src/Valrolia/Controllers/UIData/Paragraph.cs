using System;
using UnityEngine;

namespace Valrolia.Controllers.UIData
{
    [Serializable]
    public class Paragraph
    {
        public I2.Loc.LocalizedString title;            //the title of the paragraph

        public I2.Loc.LocalizedString body;             //body of the paragraph

        [Space(10)]
        public Sprite image;            //description image

        /// <summary>
        /// Strings are assigned through LocalizedString's implicit conversion.
        /// </summary>
        public Paragraph(string title, string body)
        {
            this.title = title;
            this.body = body;
        }

        /// <summary>
        /// Encapsulation for hasList
        /// </summary>
        public bool hasList
        {
            get
            {
                // A paragraph counts as a list when its body contains a bullet character.
                return body.ToString().Contains("•");
            }
        }
    }
}
