/*
 * Holds one shared BarTenderHelper and one preview form, each created on first access.
 * CloseBtPreview only hides the form, so the same form instance is reused until it is disposed.
 */
using Dalreza.BarTender;

namespace Dalreza.Config
{
    public static class BarTenderPreview
    {
        /// <summary>
        /// BarTender帮助类 - Label
        /// </summary>
        private static BarTenderHelper _btHelper;
        public static BarTenderHelper btHelper
        {
            get
            {
                if (_btHelper == null)
                {
                    _btHelper = new BarTenderHelper();
                }
                return _btHelper;
            }
        }

        /// <summary>
        /// bartender Form
        /// </summary>
        private static FormBarTenderPreview _frmBtPreview;
        public static FormBarTenderPreview frmBtPreview
        {
            get
            {
                // A disposed form cannot be shown again, so a fresh one replaces it.
                if (_frmBtPreview == null || _frmBtPreview.IsDisposed)
                {
                    _frmBtPreview = new FormBarTenderPreview();
                }

                return _frmBtPreview;
            }
        }

        public static void CloseBtPreview()
        {
            // If no form has been created yet, there is nothing to hide.
            if (_frmBtPreview == null)
                return;

            // Hides rather than disposes, so the next frmBtPreview access returns this same form.
            _frmBtPreview.Hide();
        }
    }
}
