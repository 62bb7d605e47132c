/*
 * Colours a Border used as an LED: lime green for led_green and grey otherwise.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace digiMix18
{
    class XCover
    {
        public enum LED_Status { led_default, led_green }

        public static void setLedStatus(LED_Status status, Border led)
        {
            led.Background = status == LED_Status.led_green ? Brushes.LimeGreen : Brushes.Gray;
        }
    }
}
