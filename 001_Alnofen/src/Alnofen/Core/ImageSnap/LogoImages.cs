/*
 * Holds the two logo choices as manifest resource names; the private constructor keeps these two
 * the only instances.
 */
using System;

namespace Alnofen.Core.ImageSnap
{
    public sealed class LogoImages
    {
        private LogoImages(String value)
        {
            Value = value;
        }

        public string Value { get; private set; }

        public static readonly LogoImages BlackLogo = new LogoImages("Alnofen.Resource.Images.SmallBlackLogoCircle.png");

        public static readonly LogoImages WhiteLogo = new LogoImages("Alnofen.Resource.Images.SmallWhiteLogoCircle.png");
       
    }
}
