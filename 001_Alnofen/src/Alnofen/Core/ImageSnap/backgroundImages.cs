/*
 * Holds nine fixed background identifiers as string values; the private constructor means these
 * static instances are the only ones.
 */
using System;
namespace Alnofen.Core.ImageSnap
{
    public sealed class backgroundImages
    {
        private backgroundImages(String value)
        {
            Value = value;
        }


        /// <summary>
        /// Unlike LogoImages, Value has a public setter, so any code can change the string carried
        /// by one of these shared static instances.
        /// </summary>
        public string Value { get; set; }

        public static readonly backgroundImages Artboard1 = new backgroundImages("AlnofenArtboard1");


        public static readonly backgroundImages Artboard2 = new backgroundImages("AlnofenArtboard2");


        public static readonly backgroundImages Artboard3 = new backgroundImages("AlnofenArtboard3");


        public static readonly backgroundImages Artboard4 = new backgroundImages("AlnofenArtboard4");


        public static readonly backgroundImages Artboard5 = new backgroundImages("AlnofenArtboard5");


        public static readonly backgroundImages Artboard6 = new backgroundImages("AlnofenArtboard6");
        

        public static readonly backgroundImages Artboard7 = new backgroundImages("AlnofenArtboard7");
       

        public static readonly backgroundImages Artboard8 = new backgroundImages("AlnofenArtboard8");
    

        public static readonly backgroundImages Artboard9 = new backgroundImages("AlnofenArtboard9");
 

    }
}
