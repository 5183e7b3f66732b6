// Stand-in for QrCode.Net's WPF QR code control (Gma.QrCodeNet.Encoding.Windows.WPF): the members our code uses; it
// keeps the text it is given and draws nothing.
using System.Windows.Controls;

namespace Gma.QrCodeNet.Encoding.Windows.WPF
{
    /// <summary>
    /// The control showing the QR code of its Text. Lock/Unlock and Freeze/UnFreeze bracket changes of the text, so that
    /// the code is built once for the final text; here nothing is built.
    /// </summary>
    public class QrCodeImgControl : Control
    {
        private int _lockCount;
        private bool _isFrozen;

        public string Text { get; set; }

        public bool IsLocked
        {
            get { return _lockCount > 0; }
        }

        public bool IsFreezed
        {
            get { return _isFrozen; }
        }

        public void Lock()
        {
            _lockCount++;
        }

        public void Unlock()
        {
            if (_lockCount > 0) _lockCount--;
        }

        public void Freeze()
        {
            _isFrozen = true;
        }

        public void UnFreeze()
        {
            _isFrozen = false;
        }
    }
}
