/*
 * Subclasses AxHost to expose its protected image-to-COM-picture conversion internally, returning
 * it typed as stdole.IPictureDisp.
 */
namespace Symenex.Ribbon.Common
{
    public class AxHost2 : System.Windows.Forms.AxHost
    {
        public AxHost2()
            : base(null)
        {

        }

        internal static new stdole.IPictureDisp GetIPictureDispFromPicture( System.Drawing.Image image )
        {
            // The base method returns object, so this cast gives callers the stdole picture
            // interface.
            return (stdole.IPictureDisp)System.Windows.Forms.AxHost.GetIPictureDispFromPicture( image );
        }
    }
}
