/*
 * Runs a wizard in one fixed-size window. Every page sits on a host panel, and only one page is
 * shown at a time. Back, Next and Cancel sit in a 44-pixel strip below the pages. A button click
 * goes through Navigate, which calls the page's Next or Previous before Show swaps the visible
 * page and resets the buttons from that page's flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorlalorUtils.Controllers
{
    /// <summary>
    /// Hosts the pages of a wizard one at a time, with Back, Next and Cancel; Next on the last
    /// page finishes.
    /// </summary>
    public class WizardForm : Form
    {
        private readonly DesignablePanel[] pages;
        /// <summary>
        /// Stays -1 until the Shown event opens the first page, so CurrentPage returns null before
        /// the form is shown.
        /// </summary>
        private int current = -1;
        private readonly Panel host = new Panel();
        private readonly Button btnBack = new Button();
        private readonly Button btnNext = new Button();
        private readonly Button btnCancel = new Button();

        public WizardForm(string title, params DesignablePanel[] pages)
        {
            this.pages = pages;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.White;
            // The window fits the largest page. For pages of 400x300 and 500x250, the host is
            // 500x300 and the client area is 500x344.
            int width = 0, height = 0;
            foreach (DesignablePanel page in pages)
            {
                width = Math.Max(width, page.Width);
                height = Math.Max(height, page.Height);
            }
            ClientSize = new Size(width, height + 44);
            host.SetBounds(0, 0, width, height);
            Controls.Add(host);
            // Every page stays on the host, hidden until shown, so each page loads once.
            foreach (DesignablePanel page in pages)
            {
                page.Visible = false;
                page.Location = Point.Empty;
                host.Controls.Add(page);
            }
            // The buttons are 75 wide and right-aligned with 10-pixel gaps. At width 500, Back
            // spans 245 to 320, Next 330 to 405 and Cancel 415 to 490.
            AddButton(btnBack, "< Back", width - 255, height + 10, delegate { Navigate(-1); });
            AddButton(btnNext, "Next >", width - 170, height + 10, delegate { Navigate(1); });
            AddButton(btnCancel, "Cancel", width - 85, height + 10, delegate { Close(); });
            Shown += delegate { Show(0); };
        }

        public DesignablePanel CurrentPage
        {
            get { return current >= 0 ? pages[current] : null; }
        }

        private void AddButton(Button button, string text, int x, int y, EventHandler click)
        {
            button.Text = text;
            button.SetBounds(x, y, 75, 25);
            button.Click += click;
            Controls.Add(button);
        }

        private void Navigate(int step)
        {
            DesignablePanel page = pages[current];
            if (step > 0)
            {
                // Next runs first so the page can set isValid. An invalid page keeps the wizard
                // where it is.
                page.Next();
                if (!page.isValid)
                    return;
                // On the last page, Next closes the form instead of moving on.
                if (current == pages.Length - 1)
                {
                    Close();
                    return;
                }
            }
            else
                page.Previous();
            // Back moves without any validity check.
            Show(current + step);
        }

        private void Show(int index)
        {
            if (current >= 0)
                pages[current].Hide();
            current = index;
            DesignablePanel page = pages[index];
            page.Show();
            btnBack.Enabled = page.NavigatePrevious && index > 0;
            btnNext.Enabled = page.NavigateNext;
            btnNext.Text = index == pages.Length - 1 ? "Finish" : "Next >";
            btnCancel.Enabled = page.WizardCanClosed;
            // The new page and buttons are repainted before OnPanelShow runs.
            Refresh();
            page.OnPanelShow();
        }
    }
}
