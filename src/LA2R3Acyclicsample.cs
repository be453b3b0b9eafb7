/*
 * Runs a Windows Forms window that connects to a networked I/O unit through the native LALANIO.dll
 * and shows its analog inputs as the unit pushes them back. The form starts the library when it is
 * built and ends it when the form is disposed or finalised. Ticking Connect stores the handle in
 * lanio and sets the connected flag, and the Set button and the Cyclic Transmit box both check
 * that flag before acting. The chosen cycle is sent as the drop-down index. Starting transmission
 * registers callback, which moves each sample to the UI thread and writes three channels into the
 * text boxes.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;


namespace LA2R3AcyclicsampleCsharp
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles are turned on before the form is built so that its controls pick them
            // up.
            Application.EnableVisualStyles();
            // This must run before the first window is created, because a later call throws
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks in the message loop until the form closes, and the form's constructor is
            // where the native library is initialised.
            Application.Run(new LA2R3ACYCLICSAMPLE());
        }

        
    }
}
namespace LA2R3AcyclicsampleCsharp
{
    public partial class LA2R3ACYCLICSAMPLE : Form
    {
        /// <summary>
        /// True only between a successful ConnectDirect and the next disconnect, and the Set button
        /// and the Cyclic Transmit box do nothing useful while it is false.
        /// </summary>
        private bool connected;
        /// <summary>
        /// Handle returned by ConnectDirect and passed to every later library call. It holds -1
        /// after a failed connect.
        /// </summary>
        private int lanio;
        public TextBox pAI1;
        public TextBox pAI2;
        public TextBox pAI3;
        /// <summary>
        /// Keeping the delegate in a field keeps it reachable for as long as native code may call
        /// it. A delegate held only in a local could be garbage-collected during transmission,
        /// leaving the library calling a dead pointer.
        /// </summary>
        private FENBERIO.LALanio.CyclicTransmitCallBack cyclicCallBack;

        //初期化
        public LA2R3ACYCLICSAMPLE()
        {
            // AI1 to AI3 are null until this call creates them, so the aliases below must be
            // assigned after it.
            InitializeComponent();
            // The library is initialised before any other LALanio call; the End call in Dispose,
            // or in the finalizer for a form never disposed, is its pair.
            FENBERIO.LALanio.Init();
            // The public aliases point at the same text box objects as AI1 to AI3.
            pAI1 = this.AI1;
            pAI2 = this.AI2;
            pAI3 = this.AI3;
        }

        //終了処理
        ~LA2R3ACYCLICSAMPLE()
        {
            // Runs only for a form that is never disposed, since disposal suppresses finalization.
            FENBERIO.LALanio.End();
        }

        //接続ボタン押下
        private void CONNECT_CheckedChanged(object sender, EventArgs e)
        {
            //ソフトウェアとの接続
            if (CONNECT.Checked)
            {
                try
                {     
                    // On failure, connect throws before the flag is set, so connected stays false.
                    connect(ref this.lanio);
                    this.connected = true;
                }
                catch (Exception exp) {
                    MessageBox.Show(exp.Message);
                    // Unticking raises this handler again, and it takes the disconnect branch with
                    // connected still false, so Cyclic Transmit is left alone.
                    CONNECT.Checked = false; 
                }

            }
            //切断
            else
            {
                // Unticking Cyclic Transmit stops a transmission while the handle is still open.
                if (this.connected)
                    CYCLICTRANSMIT.Checked = false;
                FENBERIO.LALanio.Close(lanio);
                // The flag is cleared last so that the Cyclic Transmit change above still sees
                // connected as true and reaches cyclicstop.
                this.connected = false;
            }

        }

        //周期情報セットボタン押下
        private void CYCLICTIME_SET_Click(object sender, EventArgs e)
        {
            // The same flag guards this button and the Cyclic Transmit box, so neither sends a
            // library call before a connect has succeeded.
            if (this.connected == false)
            {
                MessageBox.Show("not connected");
                return;
            }

            int selectindex = CYCLICTIME.SelectedIndex;
            // SelectedIndex is -1 while nothing is chosen in the drop-down, and then the click
            // does nothing.
            if (selectindex != -1)
            {
                try{ 
                    cyclictimeset(lanio);
               }
                catch (Exception exp) { MessageBox.Show(exp.Message); }
            }

        }

        //周期トランスミット
        private void CYCLICTRANSMIT_CheckedChanged(object sender, EventArgs e)
        {
            if (this.connected == false)
            {
                MessageBox.Show("not connected");
                // The message appears, but the box keeps the state the user just gave it.
                return;
            }
            if (CYCLICTRANSMIT.Checked)
            {
                try
                {
                    cyclicstart(lanio);
                }
                catch (Exception exp) { 
                    MessageBox.Show(exp.Message);
                    // Unticking after a failed start re-enters this handler through the else
                    // branch, so cyclicstop is called for a transmission that never started.
                    CYCLICTRANSMIT.Checked = false;
                }
            }
            else
            {
                // Reached both when the user unticks the box and when a disconnect unticks it.
                cyclicstop(lanio);
            }
        }

        //ターゲットソフトウェアへアドレス指定で接続
        private void connect(ref int lanio)
        {
            string  ipaddress = IPADDRESS.Text;
            // The second argument is named msec, so 2000 asks for a limit of 2000 ms.
            lanio = FENBERIO.LALanio.ConnectDirect(ipaddress, 2000);
            // -1 is the only failure value checked here, and any other number is kept as the
            // handle.
            if (lanio == -1)
            {
               throw new Exception("Connect error");          
            }
        }

        //周期情報セット
        private void cyclictimeset(int lanio)
        {
           int ret;
           // The drop-down index is sent as the cycle code, because its items follow the order of
           // LALANIO_AI_TRANSMITCYCLE. For example, "1sec" is index 4, which sends 4, the value of
           // LALANIO_AI_TRANSMITCYCLE_1sec.
           ret = FENBERIO.LALanio.SetCyclicTransmit(lanio, CYCLICTIME.SelectedIndex);
           // A return of 0 counts as failure here and in cyclicstart.
           if (ret == 0)
           {
               throw new Exception("CyclicTime Set error");
           }
        }

        //周期スタート
        private void cyclicstart(int lanio)
        {
            int ret;
            // Each start builds a new delegate that replaces the one before it, and the field
            // keeps the new one alive.
            this.cyclicCallBack = new FENBERIO.LALanio.CyclicTransmitCallBack(callback);
            // IntPtr.Zero is passed as the user value, which the library hands back as the
            // callback's first argument.
            ret = FENBERIO.LALanio.StartCyclicTransmit(lanio, this.cyclicCallBack, IntPtr.Zero);
            if (ret == 0)
            {
                throw new Exception("Cyclic Start error");
            }
        }
        private void cyclicstop(int lanio)
        {
            FENBERIO.LALanio.StopCyclicTransmit(lanio);
        }
        /// <summary>
        /// The library calls this on its own thread with a pointer to a block of sample values.
        /// </summary>
        private void callback(IntPtr user, IntPtr ai)
        {   
            // A callback that arrives after the controls are disposed returns here instead of
            // touching them.
            if(AI1.IsDisposed)
                return;
            // The library thread is not the UI thread, so the call is repeated there through
            // Invoke, which waits until the UI thread has run it. That second run takes the else
            // branch.
            if (AI1.InvokeRequired)
            {
                FENBERIO.LALanio.CyclicTransmitCallBack d = new FENBERIO.LALanio.CyclicTransmitCallBack(this.callback);
                this.Invoke(d, new object[] { user, ai });
            }
            else
            {
             int[] ai_buf = new int[5];
             // Copies five 32-bit values, 20 bytes, from the native buffer, of which only the
             // first three are shown.
             Marshal.Copy(ai, ai_buf, 0, ai_buf.Length);
             // Only the first value is compared with the marker, and a match fills all three boxes
             // with "error".
             if (ai_buf[0] == 0x08000000)//error
             {
                 AI1.Text = "error";
                 AI2.Text = "error";
                 AI3.Text = "error";
                 return;
             }
              // Values are shown as raw integers with no scaling.
              AI1.Text = ai_buf[0].ToString();
              AI2.Text = ai_buf[1].ToString();
              AI3.Text = ai_buf[2].ToString();
            }
        }
    }    
}
namespace FENBERIO
{
    /// <summary>
    /// Static P/Invoke bindings to LALANIO.dll, with each method mapped to one named entry point
    /// and returning int. The I/O methods take the handle from a connect call as their first
    /// argument.
    /// </summary>
    public class LALanio
    {
        //ライブラリ初期化
        [DllImport("LALANIO.dll", EntryPoint = "LALanioInit")]
        public static extern int Init();
        //ライブラリ解放
        [DllImport("LALANIO.dll", EntryPoint = "LALanioEnd")]
        public static extern int End();

        //最終エラー取得
        [DllImport("LALANIO.dll", EntryPoint = "LALanioGetLastError")]
        public static extern int GetLastError();

        /// <summary>
        /// Members count up from 1, so LELANIOERR_NOLANIO is 2 and LELANIOERR_INVALIDRETURNVALUE is
        /// 9.
        /// </summary>
        public enum LANIOERROR{
                LELANIOERR_NOINIT = 1,
                LELANIOERR_NOLANIO,
                LELANIOERR_NOTEXIST,
                LELANIOERR_NOTFOUND,
                LELANIOERR_NOCONNECTED,
                LELANIOERR_INVALIDOPERATION,
                LELANIOERR_ALREADY_CONNECTED,
                LELANIOERR_OVERCONNECTMAX,
                LELANIOERR_INVALIDRETURNVALUE};
        //プロードキャストによるＩＤとモデルの自動要求機能 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioSetAutoRequestIdModel")]
        public static extern int SetAutoRequestIdModel(int enable, int port);

        //ターゲットソフトウェアを索 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioSearch")]
        public static extern int Search(int msec);
        //ターゲットソフトウェアのＩＰアドレスを取得 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioGetIpAddress")]
        public static extern int GetIpAddress(int lanio, StringBuilder ipaddress);
        //ターゲットソフトウェアのＭＡＣアドレスを取得 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioGetMacAddress")]
        public static extern int GetMacAddress(int lanio, byte[] macaddress);

        //ターゲットソフトウェアのＩＤを取得 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioGetId")]
        public static extern int GetId(int lanio, ref int id);
        //モデルを取得    
        [DllImport("LALANIO.dll", EntryPoint = "LALanioGetModel")]
        public static extern int GetModel(int lanio, ref int model);
        //Ｉｄ、Ｍｏｄｅｌを要求
        [DllImport("LALANIO.dll", EntryPoint = "LALanioRequestIdModel")]
        public static extern int RequestIdModel(int lanio, ref int id, ref int model);
        
        /// <summary>
        /// Values are set explicitly and do not run in sequence, and NO_GETMODEL is -1.
        /// </summary>
        public enum LANIOMODEL{
            NOTLANIO         =  0,
            LA2R3A           =  8,
            LA2A3P           =  9,
            NO_GETMODEL      = -1,
        };

        //ターゲットソフトウェアへ接続 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioConnect")]
        public static extern int Connect(int lanio);
        //ターゲットソフトウェアへＩＤ、モデル指定で接続 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioConnectByIdModel")]
        public static extern int ConnectByIdModel(int id, int model);
        //ターゲットソフトウェアへＩＰアドレス指定で接続
        [DllImport("LALANIO.dll", EntryPoint = "LALanioConnectByIpAddress")]
        public static extern int ConnectByIpAddress(String ipaddress);
        //ターゲットソフトウェアへＭＡＣアドレス指定で接続 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioConnectByMacAddress")]
        public static extern int ConnectByMacAddress(byte[] macaddress);
        //ターゲットソフトウェアへアドレス指定で接続
        [DllImport("LALANIO.dll", EntryPoint = "LALanioConnectDirect")]
        public static extern int ConnectDirect(String address, int msec);

        //ターゲットソフトウェアとの接続切断 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioClose")]
        public static extern int Close(int handle);

        //デジタル出力
        [DllImport("LALANIO.dll", EntryPoint = "LALanioDO")]
        public static extern int DO(int handle, int signal);
        //デジタル出力取得
        [DllImport("LALANIO.dll", EntryPoint = "LALanioGetDO")]
        public static extern int GetDO(int handle, ref int signal);

        //デジタル入力
        [DllImport("LALANIO.dll", EntryPoint = "LALanioDI")]
        public static extern int DI(int handle, ref int signal);

        //アナログ出力値設定 電圧モード 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioAOVoltage")]
        public static extern int AOVoltage(int handle, int ch, int val);
        //アナログ出力値設定 電流モード 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioAOAmpere")]
        public static extern int AOAmpere(int handle, int ch, int val);
        //アナログ出力値設定 複数チャンネル一度に設定 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioAOMulti")]
        public static extern int AOMulti(int handle, int ch_count, IntPtr ch, IntPtr range, IntPtr val);
        //アナログ初期値設定
        [DllImport("LALANIO.dll", EntryPoint = "LALanioSetInitialAO")]
        public static extern int SetInitialAO(int handle, int ch, int range, int val);
        //アナログ出力値取得
        [DllImport("LALANIO.dll", EntryPoint = "LALanioGetAO")]
        public static extern int GetAO(int handle, int ch, ref int range, ref int val);
        //アナログ入力単発取得
        [DllImport("LALANIO.dll", EntryPoint = "LALanioAI")]
        public static extern int AI(int handle, int ch, ref int val);
        //アナログ入力単発取得 全チャンネル一度
        [DllImport("LALANIO.dll", EntryPoint = "LALanioAIAll")]
        public static extern int AIAll(int handle, IntPtr val);
        //アナログ入力設定値取得
        [DllImport("LALANIO.dll", EntryPoint = "LALanioGetAISetting")]
        public static extern int GetAISetting(int handle, int ch, ref int range, ref int transmitcycle);

        //AD変換速度設定
        [DllImport("LALANIO.dll", EntryPoint = "LALanioSetADCsps")]
        public static extern int SetADCsps(int handle, int speed);
        //AD変換速度取得
        [DllImport("LALANIO.dll", EntryPoint = "LALanioGetADCsps")]
        public static extern int GetADCsps(int handle, ref int speed);

        //アナログ入力サンプリング周波数 
        public enum LALANIO_AI_TRANSMITCYCLE{
                /// <summary>
                /// Values run from 0 to 13 in the same order as the form's drop-down items, which
                /// lets cyclictimeset send SelectedIndex unchanged.
                /// </summary>
                LALANIO_AI_TRANSMITCYCLE_0_05sec = 0,        // 0.05sec
                LALANIO_AI_TRANSMITCYCLE_0_1sec,             // 0.1sec
                LALANIO_AI_TRANSMITCYCLE_0_2sec,             // 0.2sec
                LALANIO_AI_TRANSMITCYCLE_0_5sec,             // 0.5sec
                LALANIO_AI_TRANSMITCYCLE_1sec,               // 1sec
                LALANIO_AI_TRANSMITCYCLE_2sec,               // 2sec
                LALANIO_AI_TRANSMITCYCLE_5sec,               // 5sec
                LALANIO_AI_TRANSMITCYCLE_10sec,              // 10sec
                LALANIO_AI_TRANSMITCYCLE_20sec,              // 20sec
                LALANIO_AI_TRANSMITCYCLE_30sec,              // 30sec
                LALANIO_AI_TRANSMITCYCLE_1min,               // 1min
                LALANIO_AI_TRANSMITCYCLE_2min,               // 2min
                LALANIO_AI_TRANSMITCYCLE_5min,               // 5min
                LALANIO_AI_TRANSMITCYCLE_10min};              // 10min

        //アナログ入力レンジ 
        public enum LANIO_AI_RANGE{
                /// <summary>
                /// Values run from 0 to 5 in the order they are declared.
                /// </summary>
                LALANIO_AI_RANGE_100mV = 0,   // ±100mV(2R3Aのみ)
                LALANIO_AI_RANGE_1V,          // ±1V(2R3Aのみ)
                LALANIO_AI_RANGE_10V,         // ±10V 4-20mA(250Ωm) 
                LALANIO_AI_RANGE_30V,         // ±30V (2R3Aのみ)
                LALANIO_AI_RANGE_20mA_250orm, // 4-20mA(250Ωm)のときと同じ (2R3Aのみ)
                LALANIO_AI_RANGE_20mA_50orm}; // 4-20mA(50Ωm) (2R3Aのみ)
        
        //アナログ出力レンジ 
        public enum LALANIO_AO_RANGE{
                /// <summary>
                /// Two values: 0 for the voltage range and 1 for the current range.
                /// </summary>
                LALANIO_AO_RANGE_10V = 0,  // -10V～10V
                LALANIO_AO_RANGE_20mA};    //  4～20mA

        //アナログ入力周期情報設定
        [DllImport("LALANIO.dll", EntryPoint = "LALanioSetCyclicTransmit")]
        public static extern int SetCyclicTransmit(int handle, int transmitcycle);
        //アナログ入力周期転送開始
        [DllImport("LALANIO.dll", EntryPoint = "LALanioStartCyclicTransmit")]
        public static extern int StartCyclicTransmit(int handle, [MarshalAs(UnmanagedType.FunctionPtr)] CyclicTransmitCallBack CallBack, IntPtr User);

        //アナログ入力周期転送停止 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioStopCyclicTransmit")]
        public static extern int StopCyclicTransmit(int handle);

        //アナログ入力チャンネル閾値設定 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioSetThreshold")]
        public static extern int SetThreshold(int handle, int ch, int led, int lthd, int hthd);

        //アナログ入力チャンネル閾値取得 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioGetThreshold")]
        public static extern int GetThreshold(int handle, int ch, ref int led, ref int lthd, ref int hthd);

        //ALANIO熱電対測定モード設定 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioSetTC")]
        public static extern int SetTC(int handle, int ch, int tc_type, int j, int bd, int bf);

        //ALANIO熱電対測定モード設定（ミラーレンジングレンジ設定付） 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioSetTCnotice")]
        public static extern int SetTCnotice(int handle, int ch, int range, int scale_lowest, int scale_highest);

        //ALANIO熱電対測定モード設定取得
        [DllImport("LALANIO.dll", EntryPoint = "LALanioGetTC")]
        public static extern int GetTC(int handle, int ch, ref int tc_type, ref int j, ref int bd, ref int bf, ref int range, ref int scale_lowest, ref int scale_highest);

        //DO自動出力機能設定 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioSetDOAlart")]
        public static extern int SetDOAlart(int handle, int do_ch, int ai_ch, int hd, int width);

        //DO自動出力 開始／注止 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioStartStopDOAlart")]
        public static extern int StartStopDOAlart(int handle, int do_ch, int start);

        //DO自動出力機能設定情報取得 
        [DllImport("LALANIO.dll", EntryPoint = "LALanioGetDOAlart")]
        public static extern int GetDOAlart(int handle, int do_ch, ref int start, ref int ai_ch, ref int hd, ref int width);

        //LEAPIコールバック 
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CyclicTransmitCallBack(IntPtr user, IntPtr ai);
    }
}
