/*
 * Four setters each set a flag saying whether their text box holds any text and, only then, parse
 * that text as an integer and pass it to the core.
 */
namespace lornevia.application.mirror.ui.diffusioncontrols
{
    public partial class DiffusionControlsCLR
    {
        /// <summary>
        /// Each setter commits its box's digits to the core; an empty box leaves the value unset,
        /// so Create asks for it.
        /// </summary>
        private void setHighBValue()
        {
            // Text "5" sets the flag and sends 5. Empty text clears the flag and makes no core
            // call. Whitespace or non-digit text still sets the flag, and parseInt then throws.
            isHighBValueSet = highBValueTextBox.Text.Length > 0;
            if (isHighBValueSet)
                this.core.setHighBValue(java.lang.Integer.parseInt(highBValueTextBox.Text));
        }

        private void setLowBValue()
        {
            isLowBValueSet = lowBValueTextBox.Text.Length > 0;
            if (isLowBValueSet)
                this.core.setLowBValue(java.lang.Integer.parseInt(lowBValueTextBox.Text));
        }

        private void setScaleFactor()
        {
            isScaleFactorSet = scaleFactorTextBox.Text.Length > 0;
            if (isScaleFactorSet)
                this.core.setscaleFactor(java.lang.Integer.parseInt(scaleFactorTextBox.Text));
        }

        private void setThreshold()
        {
            isThresholdSet = thresholdTextBox.Text.Length > 0;
            if (isThresholdSet)
                this.core.setThreshold(java.lang.Integer.parseInt(thresholdTextBox.Text));
        }
    }
}
