/*
 * Holds four font settings as plain strings with no parsing or validation, so any text, including
 * null, is stored and returned unchanged. ToString joins all four into a single line.
 */
using System;

namespace rad.ReplyAssistant.Core.Tools
{
    /// <summary>
    /// Container class for settings concerning fonts.
    /// </summary>
    public class Font
    {
        #region [ Members ]

        /// <summary>
        /// All four fields start as null, since no constructor assigns them.
        /// </summary>
        private string _FontFamily;
        private string _FontSize;
        private string _FontStyle;
        private string _FontWeight;

        #endregion

        #region [ Constructors ]

        #endregion

        #region [ Properties ]

        /// <summary>
        /// Gets/Sets the name of the font.
        /// </summary>
        public string FontFamily
        {
            get { try { return _FontFamily; } catch (Exception e) { e.Log(this); throw; } }
            // The setter wraps a plain assignment in the same try/catch pattern as the getter and
            // also passes the incoming value to Log.
            set { try { _FontFamily = value; } catch (Exception e) { e.Log(this, value); throw; } }
        }

        /// <summary>
        /// Gets/Sets the size of the font.
        /// </summary>
        public string FontSize
        {
            // Size is kept as text, so a value such as "12pt" is stored exactly as given and never
            // checked.
            get { try { return _FontSize; } catch (Exception e) { e.Log(this); throw; } }
            set { try { _FontSize = value; } catch (Exception e) { e.Log(this, value); throw; } }
        }

        /// <summary>
        /// Gets/Sets font's style.
        /// </summary>
        public string FontStyle
        {
            get { try { return _FontStyle; } catch (Exception e) { e.Log(this); throw; } }
            set { try { _FontStyle = value; } catch (Exception e) { e.Log(this, value); throw; } }
        }

        /// <summary>
        /// Gets/Sets the weight of the font.
        /// </summary>
        public string FontWeight
        {
            get { try { return _FontWeight; } catch (Exception e) { e.Log(this); throw; } }
            set { try { _FontWeight = value; } catch (Exception e) { e.Log(this, value); throw; } }
        }

        #endregion

        #region [ Methods ]

        public override string ToString()
        {
            try
            {
                // Reads through the properties, not the fields; null settings format as empty
                // text, so with only FontFamily "Arial" set the result is "Family: Arial ; Size:
                // ; Style:  ; Weight ".
                return string.Format(
                    "Family: {0} ; Size: {1} ; Style: {2} ; Weight {3}",
                    new object[] {
                        FontFamily,
                        FontSize,
                        FontStyle,
                        FontWeight });
            }
            catch (Exception e) { e.Log(this); throw; }
        }

        #endregion
    }
}
