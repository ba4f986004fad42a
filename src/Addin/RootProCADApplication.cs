/*
 * Adds a "small shape cleanup" command and a macro that runs it to the CAD host at startup, and
 * removes both at shutdown. The command has one double parameter, the threshold. Its handler
 * listens for parameter changes only between Begin and End. When a value arrives, it checks the
 * value and then, in a single undo unit, deletes the shapes in every drawing of the active
 * document that are smaller than the threshold. Finally it reports how many shapes were deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RootPro.RootProCAD;
using System.Windows.Forms;
using RootPro.RootProCAD.Command;
using System.Diagnostics;

namespace RCAddInSmallCleanCS
{
	/// <summary>
	/// 本アドインの管理クラスです。
	/// </summary>
	public sealed partial class RootProCADApplication
	{
		/// <summary>
		/// Cakumaコマンドの登録名
		/// </summary>
		private string CleanSmallShapesCommandName = "RootPro.AddIn.CreanSmallShapeCommand";

		/// <summary>
		/// 起動イベントハンドラ
		/// </summary>
		private void RootProCADApplication_Startup(System.Object sender, System.EventArgs e)
		{
			//メッセージマクロコマンドの登録
			CommandManager.AddMacroCommand("小さい図形の削除", new MacroCommandCallback(this.CleanSmallShapes));

			//コマンドの登録
			Command command = CommandManager.AddCommand(CleanSmallShapesCommandName, "小さい図形の削除");

			//パラメータグループの追加
			command.ParameterGroups.Add(ParameterItemType.Double, 0, "削除する閾値");

			//数値型パラメータの追加と設定
			DoubleParameterItem param = (DoubleParameterItem)(command.GetParameterItemByID(0));
			param.Description = "削除する閾値を指定します";
			param.ValueSaveMode = ParameterValueSaveMode.No;

			// 共通パラメータ設定部ここまで

			//イベントへの接続
			command.Begin += new CommandBeginEventHandler(command_Begin);
			// Begin and End attach and detach the parameter handler, so threshold input is handled
			// only while the command is running.
			command.End += new EventHandler(command_End);
		}

		//----------------------------------------------------
		// 終了イベント
		//----------------------------------------------------
		private void RootProCADApplication_Shutdown(System.Object sender, System.EventArgs e)
		{
			// Undoes both registrations made in the startup handler, using the same callback
			// method and the same command name.
			CommandManager.RemoveMacroCommand(new MacroCommandCallback(this.CleanSmallShapes));
			CommandManager.RemoveCommand(CleanSmallShapesCommandName);
		}

		//----------------------------------------------------
		// 初期化
		//----------------------------------------------------
		private void InternalStartup()
		{
			// FinishInitialization calls this method before it raises Startup, so these handlers
			// are attached in time to receive that event.
			Startup += new System.EventHandler(RootProCADApplication_Startup);
			Shutdown += new System.EventHandler(RootProCADApplication_Shutdown);
		}

		// ///////// MacroCommandの場合のイベントを受けるサブルーティン /////////
		private void CleanSmallShapes()
		{
			// 対応する Cakuma コマンドを実行するだけ
			CommandManager.ExecuteCommand(CleanSmallShapesCommandName);
		}

		//----------------------------------------------------
		// コマンド開始の Begin メソッドです。
		// もし コマンドパラメータ値チェックなどをしたい時は
		// 先頭の部分でチェック等を行うことができます。
		//----------------------------------------------------
		private void command_Begin(object sender, CommandBeginEventArgs e)
		{
			Command command = (Command)sender;

			// ここで、パラメータの入力を受け付けます。
			command.ParameterChanged += new CommandParameterChangedEventHandler(command_ParameterChanged);
		}

		//----------------------------------------------------
		// コマンド終了イベントハンドラです。
		//----------------------------------------------------
		private void command_End(object sender, EventArgs e)
		{
			Command command = (Command)sender;

			// パラメータの入力先を元に戻しておく
			command.ParameterChanged -= new CommandParameterChangedEventHandler(command_ParameterChanged);
		}

		//----------------------------------------------------
		// パラメータ変更時の処理
		//----------------------------------------------------
		private void command_ParameterChanged(object sender, CommandParameterChangedEventArgs e)
		{
			RootPro.RootProCAD.Document doc = ActiveDocument;
			Command command = (Command)sender;

			// パラメータ毎に処理を行います
			int parameterID = e.ParameterID;

			// The cast assumes a double item, which holds because startup adds only one parameter,
			// a Double with ID 0.
			DoubleParameterItem param = (DoubleParameterItem)command.GetParameterItemByID(parameterID);
			// An empty value returns without setting CommandState, so the command keeps waiting
			// for input.
			if (param.IsEmpty == true)
			{
				return;
			}

			double cleanValue = param.Value;

			// A threshold above 100, for example 150, shows a message and cancels the command
			// before any undo unit is opened; a threshold of exactly 100 is accepted.
			if (cleanValue > 100)
			{
				MessageBox.Show("100.0 以下の値を指定してください。");
				e.CommandState = CommandState.Cancel;
				return;
			}

			// Undo単位の開始
			doc.UndoManager.BeginUndoUnit();

			// 計測開始
			Stopwatch stopWatch = new Stopwatch();
			// The timing covers only the deletion; it is written to the trace output after the
			// result message.
			stopWatch.Start();

			// The deletions run between BeginUndoUnit and EndUndoUnit, so all removals across all
			// drawings form one undo step.
			int deleteCount = this.DoCleanSmallShapes(cleanValue);

			// 計測終了
			stopWatch.Stop();

			// コマンドの完了を設定
			e.CommandState = CommandState.Finish;

			// Undo単位の終了
			doc.UndoManager.EndUndoUnit();

			// 削除した個数を表示
			MessageBox.Show(deleteCount.ToString() + " 個の図形を削除しました。", "小さい図形の削除", MessageBoxButtons.OK, MessageBoxIcon.Information);

			// 処理時間を表示（遅いので当面、見えないようにしておく）
			long msec = stopWatch.ElapsedMilliseconds;
			Trace.WriteLine("処理時間 " + msec.ToString() + " (msec)");
			Trace.Flush();
		}

		// 図形削除
		private int DoCleanSmallShapes(double cleanValue)
		{
			int deleteCount = 0;

			RootPro.RootProCAD.Document doc = ActiveDocument;

			int count = doc.Drawings.Count;
			for (int index = 0; index < count; index++)
			{
				RootPro.RootProCAD.Drawing drawing = doc.Drawings[index];

				// Matching shapes are collected during the walk and removed only afterward, so the
				// walk never continues from a shape that has been removed.
				ArrayList deleteShapeList = new ArrayList();

				// 削除対象の図形を抽出
				Shape shape = null;
				// Passing null starts the walk; each call returns the shape after the one passed
				// in, until null ends the loop.
				while ((shape = drawing.Shapes.GetNextShape(shape)) != null)
				{
					if (this.IsCleanShape(shape, cleanValue))
					{
						deleteShapeList.Add(shape);
					}
				}

				// 削除対象の図形を削除
				foreach (Shape deleteShape in deleteShapeList)
				{
					drawing.Shapes.Remove(deleteShape);
					// The count adds up deletions across every drawing.
					deleteCount++;
				}
			}

			return deleteCount;
		}

		// クリーン対象図形の判定
		private bool IsCleanShape(Shape shape, double cleanValue)
		{
			// 判定の基準とする値を返す
			if (shape.GetType().Name == "LineShapeClass")
			{
				// The shape type is matched by its runtime class name. For example, a line of
				// length 0.5 with a threshold of 1.0 gives true and is deleted.
				return ((LineShape)shape).Length < cleanValue;
			}
			else if (shape.GetType().Name == "PolylineShapeClass")
			{
				return ((PolylineShape)shape).Length < cleanValue;
			}
			else if (shape.GetType().Name == "CircleShapeClass")
			{
				return ((CircleShape)shape).Radius < cleanValue;
			}
			else if (shape.GetType().Name == "ArcShapeClass")
			{
				return ((ArcShape)shape).Radius < cleanValue;
			}
			else if (shape.GetType().Name == "EllipseShapeClass")
			{
				// Ellipses and elliptical arcs are judged only by their major radius. An ellipse
				// with major radius 2 and minor radius 0.1 is kept at a threshold of 1.
				return ((EllipseShape)shape).MajorRadius < cleanValue;
			}
			else if (shape.GetType().Name == "EllipseArcShapeClass")
			{
				return ((EllipseArcShape)shape).MajorRadius < cleanValue;
			}

			// Any other shape type is never deleted.
			return false;
		}
	}//end of class RootProCADApplication
}//end of namespace RCAddInSmallCleanCS
