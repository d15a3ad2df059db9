/*
 * Downloads an update package, extracts it into the parent folder, then starts LiveAnimation.exe
 * there and closes. Load picks the package version and starts an asynchronous download that drives
 * the progress bar. Once the download completes, a worker thread extracts the entries while timer1
 * polls the static complete fraction. When the thread has ended, the timer deletes the zip,
 * changes the current directory and launches the program.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;
using Ionic.Zip;
using System.Threading;

namespace AutoUpdate
{
    public partial class AutoUpdate : Form
    {
        private const string dlfile = "dlfile.zip";

        private const string latestVer = "LatestVersion.php?Q=AutoUpdate";

        #region フィールド
        Thread thread;
        /// <summary>
        /// Set in Load before the download can finish and read by the worker thread; static because
        /// ThreadFunction is static.
        /// </summary>
        static string filename = null;
        /// <summary>
        /// Fraction of entries reached, from 0 to below 1, written by the worker and read by
        /// timer1_Tick.
        /// </summary>
        static float complete = 0;
        static WebClient wc = new WebClient();
        #endregion

        #region 構築子
        public AutoUpdate()
        {
            InitializeComponent();
        }
        #endregion

        #region イベントコールバック
        /// <summary>
        /// frm
        /// AutoUpdate
        /// Load
        /// </summary>
        private void AutoUpdate_Load(object sender, EventArgs e)
        {
            // LatestVersionから更新情報取得
            var ver = wc.DownloadString("http://updates.example/liveanimation/" + latestVer);
            var nVer = int.Parse(ver);

            //コマンドライン引数を取得。一個目には実行ファイル名が入っている
            var cmds = System.Environment.GetCommandLineArgs();
            //1個以上コマンドライン引数を受け取っていたら
            if (cmds.Length >= 2)
            {
                // A first argument overrides the server's version; TryParse sets nVer to 0 when
                // the argument is not a number, so "abc" requests package 0.
                int.TryParse(cmds[1], out nVer);
            }
            label1.Text = "ダウンロード中";
            wc.DownloadProgressChanged += wc_DownloadProgressChanged;
            wc.DownloadFileCompleted   += wc_DownloadFileCompleted;
            wc.DownloadFileAsync(new Uri("http://updates.example/liveanimation/package/LiveAnimation_" + nVer + "_dif.zip"), dlfile);

            // Resolved against the current directory at this point, so the worker opens the same
            // file the download writes.
            filename = System.IO.Path.GetFullPath(dlfile);

        }

        /// <summary>
        /// frm
        /// AutoUpdate
        /// DownloadFileCompleted
        /// </summary>
        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Only a download that completed without error is extracted; the timer is enabled
            // after the thread starts because it polls that thread.
            if (e.Cancelled == false && e.Error == null)
            {
                thread = new Thread(new ThreadStart(ThreadFunction));
                thread.Start();
                label1.Text   = "展開中";
                timer1.Enabled = true;
            }
            else
            {
                MessageBox.Show("ダウンロードに失敗しました");
                Close();
            }
        }

        /// <summary>
        /// frm
        /// AutoUpdate
        /// DownloadProgressChanged
        /// </summary>
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ステータス表示
            progressBar1.Value = e.ProgressPercentage;
        }

        private static void ThreadFunction()
        {
            // ダウンロードしたzipから親フォルダに展開
            using (ZipFile zip = ZipFile.Read(filename))
            {
                for (int i = 0; i < zip.Count; i++)
                {
                    // A failure on one entry is swallowed, so the loop goes on with the next
                    // entry.
                    try
                    {
                        ZipEntry ent = zip[i];
                        // For example, entry 3 of 10 gives 0.3, shown as 30; the value never
                        // reaches 1, so the end is detected by the thread ending.
                        complete = (float)i / zip.Count;

                        var topFolder = ent.FileName.Split('/')[0];
                        // Drops the package's top folder, so "Pkg/bin/a.dll" becomes "bin/a.dll";
                        // a name without '/' makes Substring throw, and the outer catch skips that
                        // entry.
                        ent.FileName = ent.FileName.Substring(topFolder.Length+1);

                        //ファイルがあって、更新日付が同じだったらスルーする
                        if (!ent.IsDirectory && System.IO.File.Exists(System.IO.Path.GetFullPath("../" + ent.FileName)) && System.IO.File.GetLastWriteTime("../" + ent.FileName)==ent.LastModified)
                        {
                            // An entry is skipped only when the file already exists in the parent
                            // folder and its write time equals the entry's LastModified.
                            continue;
                        }

                        try
                        {
                            ent.Extract("../", ExtractExistingFileAction.OverwriteSilently);
                        }
                        catch (Exception)
                        {
                            // After a failed extraction, files with these suffixes beside the
                            // target are deleted so they don't stay behind.
                            string[] extList = { ".tmp", ".PendingOverwrite" };
                            foreach (var ext in extList)
                            {
                                var rollback_path = "../" + ent.FileName + ext;
                                if (System.IO.File.Exists(rollback_path))
                                {
                                    System.IO.File.Delete(rollback_path);
                                }
                            }
                        }

                        // ファイルが固定されているとZipFile.Read()で取得に失敗するので無視する
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// frm
        /// AutoUpdate
        /// timer1_Tick
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Runs every 10 ms on the UI thread and mirrors the worker's progress.
            progressBar1.Value = (int)( complete * 100 );

            // 展開が終わったら
            if (thread != null && !thread.IsAlive)
            {
                // 展開の終わったzipを削除
                System.IO.File.Delete(dlfile);

                // 親フォルダのLiveAnimation.exeを起動
                System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetFullPath("../"));
                // Resolved in the parent folder, now the current directory; the zip was deleted
                // first because dlfile is a relative name.
                var exe = System.IO.Path.GetFullPath("LiveAnimation.exe");
                System.Diagnostics.Process.Start(exe, "");
                Close();
            }
        }

        private void AutoUpdate_FormClosed(object sender, FormClosedEventArgs e)
        {
        }
    }
}
