using System;
using System.Windows.Forms;

namespace NorlalorUtils.Controllers
{
    /// <summary>
    /// A page of a wizard. The wizard enables its buttons from the Navigate and WizardCanClosed
    /// flags, calls Next or Previous when they are pressed, and moves on from Next only while the
    /// page is valid.
    /// </summary>
    public class DesignablePanel : UserControl
    {
        private bool valid = true;
        private bool navigateNext;
        private bool navigatePrevious;
        private bool wizardCanClosed;

        public bool isValid
        {
            get { return valid; }
            set { valid = value; }
        }

        public bool NavigateNext
        {
            get { return navigateNext; }
            set { navigateNext = value; }
        }

        public bool NavigatePrevious
        {
            get { return navigatePrevious; }
            set { navigatePrevious = value; }
        }

        public bool WizardCanClosed
        {
            get { return wizardCanClosed; }
            set { wizardCanClosed = value; }
        }

        public virtual void Next()
        {
        }

        public virtual void Previous()
        {
        }

        /// <summary>
        /// Called each time the page is shown, after its Load.
        /// </summary>
        public virtual void OnPanelShow()
        {
        }
    }
}
