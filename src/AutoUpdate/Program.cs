/*
 * Checks that no LiveAnimation process is running and asks the user to close each one it finds.
 * Only then does it run the AutoUpdate form, and any exception that escapes is shown in a message
 * box.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace AutoUpdate
{
    static class Program
    {
        private static bool TheEndOfLiveAnimation()
        {
            var LA_IsRunning = false;

            // Every close request leads to a fresh scan, so the loop ends only on a pass that
            // finds no LiveAnimation process.
            do
            {
                LA_IsRunning = false;

                foreach (Process p in Process.GetProcesses())
                {
                    if (p.ProcessName == "LiveAnimation")
                    {
                        if (MessageBox.Show("LiveAnimationが立ち上がっています\n終了して良いですか？\n終了しないとアップデートできません。", "確認", MessageBoxButtons.OKCancel) == DialogResult.OK)
                        {
                            p.CloseMainWindow();
                            // Gives the closing program about a second before the next scan.
                            System.Threading.Thread.Sleep(1000);    // App側が終了する時に保存とかなんかしてるかもしれないから１秒くらい待ってやる
                            LA_IsRunning = true;
                        }
                        else
                        {
                            // Declining for any one instance cancels the whole update.
                            return false;
                        }
                    }
                }
            } while (LA_IsRunning);   // 終了してないってフラグが立ってたらもっかい

            MessageBox.Show("アップデート開始します");
            return true;
        }

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // The form is created only when no instance is left running.
                if (TheEndOfLiveAnimation())
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    Application.Run(new AutoUpdate());
                }
                
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.Message);
            }
        }
    }
}
