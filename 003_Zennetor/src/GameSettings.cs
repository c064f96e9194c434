/*
 * Holds display and stereo settings as public fields, with defaults of 1280 by 720 pixels, a 70
 * degree field of view kept in radians and an eye distance of 0.015. ReadFromPath overrides these
 * fields from the attributes of the Settings/Stereo element of an XML file and reports any failure
 * instead of throwing. ReadSettings only puts the window size back to its defaults.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Globalization;

namespace Zennetor
{
    /// <summary>
    /// Class for game settings that are saved over new game starts.
    /// These settings can be modified by the user via the settings GUI.
    /// </summary>
    public class GameSettings
    {
        #region Attributes

        /// <summary>
        /// Checks if eyes should be switched. 
        /// </summary>
        public bool switchLeftRight;

        /// <summary>
        /// Distance between the eyes.
        /// </summary>
        public float eyeDistance = 0.015f;

        /// <summary>
        /// Horizontal angle of the FOV.
        /// </summary>
        public float fieldOfView = MathHelper.ToRadians(70);

        /// <summary>
        /// Screen width size.
        /// </summary>
        public int windowWidth = 1280;

        /// <summary>
        /// Screen height size.
        /// </summary>
        public int windowHeight = 720;

        public bool antiAlias;

        public int multiSampleQuality;

        public int windowPositionX;

        public int windowPositionY;

        public bool anaglyph;

        public bool fullscreen;

        public StereoViewMode stereoMode;

        #endregion


        #region Methodes

        public void SaveSettings()
        {

        }


        public void ReadSettings()
        {
            // Only the window size is reset; every other field keeps its current value.
            windowWidth = 1280;
            windowHeight = 720;
        }

        public void ReadFromPath(String filePath)
        {
            XDocument xDoc;
            try
            {
                xDoc = XDocument.Load(filePath);

                NumberFormatInfo provider = CultureInfo.InvariantCulture.NumberFormat;

                // Element returns null when Settings or Stereo is missing, so the attribute loop
                // below then throws and the catch reports the error.
                XElement nodeHandle = xDoc.Element("Settings").Element("Stereo");

                // Schleife über alle Attribute!
                foreach (XAttribute attr in nodeHandle.Attributes())
                {
                    // Attributes are applied in document order, so when width or height and
                    // resolution are all present, the later one wins; unknown names are ignored.
                    switch (attr.Name.ToString())
                    {
                        case "eyeDistance":
                            // The invariant culture makes a dot the decimal separator whatever the
                            // system locale is.
                            eyeDistance = Single.Parse(attr.Value, provider);
                            break;

                        case "switchLeftRight":
                            switchLeftRight = Boolean.Parse(attr.Value);
                            break;

                        case "fieldOfView":
                            // The file gives degrees, but the field holds radians; for example, 70
                            // becomes about 1.2217.
                            fieldOfView = MathHelper.ToRadians(Single.Parse(attr.Value, provider));
                            break;

                        case "antiAlias":
                            antiAlias = Boolean.Parse(attr.Value);
                            break;

                        case "width":
                            windowWidth = Int32.Parse(attr.Value);
                            break;

                        case "height":
                            windowHeight = Int32.Parse(attr.Value);
                            break;

                        case "fullscreen":
                            fullscreen = Boolean.Parse(attr.Value);
                            break;

                        case "stereoMode":
                            // Names are matched case-sensitively, and an unknown value keeps the
                            // previous mode. Only anaglyph also sets the anaglyph flag, and no
                            // case clears it.
                            switch (attr.Value)
                            {
                                case "none":
                                    stereoMode = StereoViewMode.None;
                                    break;
                                case "fieldInterlaced":
                                    stereoMode = StereoViewMode.FieldInterlaced;
                                    break;
                                case "anaglyph":
                                    stereoMode = StereoViewMode.Anaglyph;
                                    anaglyph = true;
                                    break;
                                case "lineInterlaced":
                                    stereoMode = StereoViewMode.LineInterlaced;
                                    break;
                                case "horizontalSpan":
                                    stereoMode = StereoViewMode.HorizontalSpan;
                                    break;
                                default:
                                    break;
                            }
                            break;

                        case "windowPosition":
                            // Expects "x,y"; for example, "100,50" gives X 100 and Y 50. Parts
                            // after the second are ignored, and a missing second part throws and
                            // is caught below.
                            String[] posValues = attr.Value.Split(',');
                            windowPositionX = Int32.Parse(posValues[0]);
                            windowPositionY = Int32.Parse(posValues[1]);
                            break;

                        case "resolution":
                            // Same "width,height" form; for example, "1920,1080" sets 1920 by
                            // 1080.
                            String[] sizeValues = attr.Value.Split(',');
                            windowWidth = Int32.Parse(sizeValues[0]);
                            windowHeight = Int32.Parse(sizeValues[1]);
                            break;

                        default:
                            break;
                    }
                }
            }

            catch (Exception)
            {
                // Reading stops at the failing attribute. Fields read before it keep their new
                // values, and the ones after it keep their old values.
                ErrorHandler.Report("Error reading settings file!");
            }
        }

        #endregion
    }
}
