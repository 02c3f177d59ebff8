/*
 * Downloads a new build of the point-of-sale executable and swaps it in for the installed one. The
 * start button first refuses to go on while a matching process is running, copies the current
 * executable into the Backup folder, and then downloads the new one asynchronously into the
 * LastUpdated folder. Progress events update the label and the bar. The completion handler copies
 * the downloaded file over the installed executable, starts it and exits the updater. Both folders
 * sit under the application's startup directory and are created by the constructors.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Diagnostics;

namespace AmarPOSUpdater
{
    public class frmUpdate : Form
    {
        private ProgressBar progressBar1;
        private Button btnStart;
        private Label lblPercent;
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmUpdate));
            this.progressBar1 = new ProgressBar();
            this.btnStart = new Button();
            this.lblPercent = new Label();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(9, 14);
            this.progressBar1.Margin = new Padding(3, 2, 3, 2);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(525, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(163, 64);
            this.btnStart.Margin = new Padding(3, 2, 3, 2);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(205, 31);
            this.btnStart.TabIndex = 1;
            this.btnStart.Text = "Шинэчлэлт эхлүүлэх";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            // 
            // lblPercent
            // 
            this.lblPercent.Location = new System.Drawing.Point(12, 38);
            this.lblPercent.Name = "lblPercent";
            this.lblPercent.Size = new System.Drawing.Size(525, 23);
            this.lblPercent.TabIndex = 2;
            this.lblPercent.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(549, 98);
            this.Controls.Add(this.lblPercent);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUpdate";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Amar Pro пограмын шинэчлэлт";
            this.Load += new EventHandler(this.frmUpdate_Load);
            this.ResumeLayout(false);
        }

        public frmUpdate()
        {

            InitializeComponent();
            // Appends the current year to the title set in InitializeComponent, e.g. "... - 2024".
            this.Text = "Amar Pro пограмын шинэчлэлт - " + DateTime.Now.Year;
            // Backup receives a copy of the installed executable before each update, overwriting
            // the previous copy.
            if (!Directory.Exists(Application.StartupPath + @"\Backup") == true)
                Directory.CreateDirectory(Application.StartupPath + @"\Backup");
            if (!Directory.Exists(Application.StartupPath + @"\LastUpdated") == true)
                Directory.CreateDirectory(Application.StartupPath + @"\LastUpdated");
        }
        /// <summary>
        /// Only ensures LastUpdated exists, which is the download target; the title keeps its
        /// designer text and the Backup folder is not created here.
        /// </summary>
        public frmUpdate(bool isCopyNewVersion)
        {

            InitializeComponent();
           
            if (!Directory.Exists(Application.StartupPath + @"\LastUpdated") == true)
                Directory.CreateDirectory(Application.StartupPath + @"\LastUpdated");

        }
        /// <summary>
        /// Matches by case-sensitive substring on each running process name, so any process whose
        /// name merely contains the text also counts as open.
        /// </summary>
        public static bool IsProcessOpen(string name)
        {
            Process[] allProc = Process.GetProcesses();
            for (int i = 0; i < allProc.Length; i++)
            {
                Process pr = allProc[i];
                if (pr.ProcessName.Contains(name) == true)
                {
                    return true;
                }
            }
            return false;
        }
        private void btnStart_Click(object sender, EventArgs e)
        {
            btnStart.Visible = false;
            try
            {
                // Copying over the executable later would fail while it runs, so the update stops
                // here and the button stays hidden.
                if (IsProcessOpen(@"SmartStore") == true)
                {
                    MessageBox.Show("Програм ажиллаж байгааг гаргана уу.");
                    return;
                }
                if (File.Exists(Application.StartupPath + @"\SmartStore.exe"))
                    File.Copy(Application.StartupPath + @"\SmartStore.exe", Application.StartupPath + "\\" + @"Backup\SmartStore.exe", true);
                using (WebClient Client = new WebClient())
                {
                    btnStart.Enabled = false;
                    this.Text = "Файлыг хуулж байна:";
                    Uri URI = new Uri(@"https://file.majorsoft.example/SmartStore.exe");
                    Client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(Client_DownloadProgressChanged);
                    Client.DownloadFileCompleted += new AsyncCompletedEventHandler(Client_DownloadFileCompleted);
                    // Returns at once; the progress and completion handlers attached above report
                    // the download and finish the update.
                    Client.DownloadFileAsync(URI, Application.StartupPath + "\\" + @"LastUpdated\SmartStore.exe");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Програм шинэчлэхэд алдаа гарлаа.");
            }
            finally
            {
                btnStart.Visible = false;
            }
        }
        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            bool isCopyNewVersion = false;
            try
            {
                // On a failed download the flag stays false, so the finally block neither starts
                // the program nor exits.
                if (e.Error != null)
                {
                    MessageBox.Show(e.Error.Message, "алдаа гарлаа");
                    return;
                }
                MessageBox.Show("Шинэлэлт дууслаа", "Амжилттай татагдлаа.");

                lblPercent.Text = "Шинэчлэлт амжилттай хийгдлээ.";
                // Replaces the installed executable with the downloaded one; if this throws, the
                // flag stays false and the updater stays open.
                File.Copy(Application.StartupPath + @"\LastUpdated\SmartStore.exe", Application.StartupPath + @"\SmartStore.exe", true);
                isCopyNewVersion = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "алдаа гарлаа");
            }
            finally
            {

                // Starts the new executable and closes the updater only after the copy succeeded.
                if (isCopyNewVersion == true)
                {
                    Process.Start(Application.StartupPath + @"\SmartStore.exe");
                  Application.Exit();

                }
            

            }

        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            lblPercent.Text = "Татсан хувь : " + e.ProgressPercentage + "%.";
            // ProgressPercentage runs from 0 to 100, which matches the bar's default range, so it
            // is assigned without scaling.
            progressBar1.Value = e.ProgressPercentage;
        }

        private void frmUpdate_Load(object sender, EventArgs e)
        {

        }

    }
}
