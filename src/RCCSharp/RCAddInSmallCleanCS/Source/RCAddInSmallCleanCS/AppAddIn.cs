/*
 * Registers a CAD add-in command that deletes small shapes from every drawing of the active
 * document. The host calls FinishInitialization, which wires and raises Startup. The Startup
 * handler registers a macro and a command with one Double threshold parameter. While the command
 * is running, each parameter change validates the threshold, collects and removes matching shapes
 * inside one undo unit, and reports the count. Shutdown removes the same macro and command by the
 * shared name.
 */
using System;
using System.AddIn;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD;

namespace RCAddInSmallCleanCS
{
	[AddIn("AppAddIn", Version = "1.0", Publisher = "", Description = "")]
	public sealed class AppAddIn : RootPro.RootProCAD.ApplicationEntryPoint
	{
		
		/// <summary>
		/// The same name is used to register, execute and remove the command, so all three must
		/// stay identical or shutdown will not find the command.
		/// </summary>
		private string CleanSmallShapesCommandName = "RootPro.AddIn.CreanSmallShapeCommand";

		public event EventHandler Startup;

		public event EventHandler Shutdown;

		private void AppAddIn_Startup(object sender, EventArgs e)
		{
			// コマンドマネージャに小さい図形の削除マクロコマンドを登録します
            CommandManager.AddMacroCommand("小さい図形の削除", new MacroCommandCallback(CleanSmallShapes));

            // アドインコマンドを追加します
            Command cmd = CommandManager.AddCommand(CleanSmallShapesCommandName, "小さい図形の削除");

            // パラメータグループを追加します
            cmd.ParameterGroups.Add(ParameterItemType.Double, 0, "削除する閾値");

            // 長さを指定するパラメータ項目を取得します
            DoubleParameterItem parameterF = (DoubleParameterItem)cmd.GetParameterItemByID(0);

            // パラメータ項目の説明を設定します
            parameterF.Description = "削除する閾値を指定します";

            // パラメータ項目の値の保存モードをセッション保存に設定します
            parameterF.ValueSaveMode = ParameterValueSaveMode.Session;

			// コマンドの開始/終了イベントハンドラを登録します
            cmd.Begin += new CommandBeginEventHandler(command_Begin);
            cmd.End += new EventHandler(command_End);
		}

        /// <summary>
        /// The macro is removed through a new delegate; delegate equality compares target and
        /// method, so it matches the one registered at startup.
        /// </summary>
        private void AppAddIn_Shutdown(object sender, EventArgs e)
        {
            // コマンドマネージャからマクロコマンドを削除します
            CommandManager.RemoveMacroCommand(new MacroCommandCallback(CleanSmallShapes));

            // コマンドマネージャからコマンドを削除します
            CommandManager.RemoveCommand(CleanSmallShapesCommandName);
        }

        private void InternalStartup()
        {
            Startup += new EventHandler(AppAddIn_Startup);
            Shutdown += new EventHandler(AppAddIn_Shutdown);
        }

		/// <summary>
		/// Running the command by name means the macro goes through the same Begin,
		/// ParameterChanged and End handlers as a direct run.
		/// </summary>
		private void CleanSmallShapes()
        {
            CommandManager.ExecuteCommand(CleanSmallShapesCommandName);
        }

        /// <summary>
        /// ParameterChanged is attached only for the command's lifetime and detached in
        /// command_End, so handlers do not pile up over repeated runs.
        /// </summary>
        private void command_Begin(object sender, CommandBeginEventArgs e)
        {
            Command command = (Command)sender;

            // パラメータが値替わるイベントハンドラを登録します
            command.ParameterChanged += new CommandParameterChangedEventHandler(command_ParameterChanged);
		}

        private void command_End(object sender, EventArgs e)
        {
            Command command = (Command)sender;

            // パラメータが値替わるイベントハンドラを解除します
            command.ParameterChanged -= new CommandParameterChangedEventHandler(command_ParameterChanged);
        }

        private void command_ParameterChanged(object sender, CommandParameterChangedEventArgs e)
        {
            Document doc = this.ActiveDocument;
            Command command = (Command)sender;
            int parameterID = e.ParameterID;

            DoubleParameterItem parameterF = (DoubleParameterItem)command.GetParameterItemByID(parameterID);

            // An empty parameter does nothing and leaves CommandState unchanged.
            if (parameterF.IsEmpty == false)
            {
                double cleanValue = parameterF.Value;

                // The bound is inclusive: 100.0 is accepted, while 100.5 shows the message and
                // cancels the command before any undo unit is opened.
                if (cleanValue > 100.0)
                {
                    MessageBox.Show("100.0 以下の値を指定してください。");
                    e.CommandState = CommandState.Cancel;
                    return;
                }

                // All removals across all drawings fall into this single undo unit, so one undo
                // restores every deleted shape.
                doc.UndoManager.BeginUndoUnit();

                // 処理時間計測用ストップウォッチオブジェクトを作成
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

                // 処理時間計測スタート
                sw.Start();

                // 小さい図形の削除
                int count = DoCleanSmallShapes(cleanValue);

                // 処理時間計測終了 
                sw.Stop();

                e.CommandState = CommandState.Continue;

                doc.UndoManager.EndUndoUnit();

                MessageBox.Show(count + " 個の図形を削除しました。", "小さい図形の削除", MessageBoxButtons.OK, MessageBoxIcon.Information);


                // 処理時間結果出力
                long time = sw.ElapsedMilliseconds;
                System.Diagnostics.Trace.WriteLine("処理時間 " + time + " (msec)");
                System.Diagnostics.Trace.Flush();
            }
            return;
        }

        /// <summary>
        /// 図形削除メインルーチン
        /// </summary>
        /// <returns>削除した図形数</returns>
        private int DoCleanSmallShapes(double cleanValue)
        {
            int count = 0;
            Document doc = this.ActiveDocument;
            // The count accumulates across drawings: 3 removals in the first and 2 in the second
            // return 5.
            int count_draw = doc.Drawings.Count;
            Drawing draw;
            for (int i = 0; i < count_draw; i++)
            {
                draw = doc.Drawings[i];

                // いったん削除対象の小さい図形のリストを作成します
                System.Collections.ArrayList list = new System.Collections.ArrayList();

                Shape shape = null;
                while ((shape = draw.Shapes.GetNextShape(shape)) != null)
                {
                    if (IsCleanShape(shape, cleanValue))
                    {
                        list.Add(shape);
                    }
                }

                // 小さい図形のリストをもとに一括削除します。
                
                foreach (Shape s in list)
                {
                    draw.Shapes.Remove(s);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 小さい図形の判定
        /// </summary>
        private bool IsCleanShape(Shape shape, double cleanValue)
        {
            if (shape is LineShape)
            {
                // 指定長さ未満の線分は対象とします。
                return ((LineShape)shape).Length < cleanValue;
            }
            if (shape is PolylineShape)
            {
                // 指定長さ未満のポリラインは対象とします。
                return ((PolylineShape)shape).Length < cleanValue;
            }
            if (shape is CircleShape)
            {
                // 指定半径未満の円は対象とします。
                return ((CircleShape)shape).Radius < cleanValue;
            }
            if (shape is ArcShape)
            {
                // 指定半径未満の円弧は対象とします。
                return ((ArcShape)shape).Radius < cleanValue;
            }
            if (shape is EllipseShape)
            {
                // 指定長半径未満の楕円は対象とします。
                return ((EllipseShape)shape).MajorRadius < cleanValue;
            }
            if (shape is EllipseArcShape)
            {
                // 指定長半径未満の楕円弧は対象とします。
                return ((EllipseArcShape)shape).MajorRadius < cleanValue;
            }
            return false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        private void OnStartup()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        protected override void FinishInitialization()
        {
            // The order matters: InternalStartup must subscribe the handlers before Startup is
            // raised, or AppAddIn_Startup would never run.
            base.FinishInitialization();
            OnStartup();
            InternalStartup();
            if (Startup != null)
            {
                Startup(this, EventArgs.Empty);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        protected override void OnShutdown()
        {
            // Shutdown is raised before base.OnShutdown, so commands are removed while the base
            // add-in state is still in place.
            if (Shutdown != null)
            {
                Shutdown(this, EventArgs.Empty);
            }
            base.OnShutdown();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        protected override string PrimaryCookie
        {
            get
            {
                // Returns the same string as the name in the AddIn attribute.
                return "AppAddIn";
            }
        }
	}
}
