/*
 * Shows the readings for one record in a chart and a list, and lets the user export them to Excel
 * or print them. The constructor loads a DataSet for the record through ConvertRow; the Load
 * handler fills the list and calls DrawChart, which uses DrawEmptyAxes and DrawReadings. Tables[1]
 * is expected to hold the time in column 0, reading columns in between, and a point-state code in
 * its last column. Tables[0] only matters for whether it has rows. The Excel export writes its
 * header on the UI thread and then writes the rows on a worker thread, and both share the excel,
 * rowIndex and colIndex fields. The print buttons copy the chart drawn on screen into a bitmap.
 */
namespace Pelbefen.TempAnalyse.Report
{
	using System;
	using System.Threading;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.Windows.Forms;
	using NPlot.Windows;
	using NPlot;
	using ReportPrinting;
	using System.Runtime.InteropServices;
	using Pelbefen.TempAnalyse.BusinessEntity;
	using Pelbefen.TempAnalyse.BusinessEntity.BizModel;
	using Pelbefen.TempAnalyse.BusinessEntity.Entity;
	using Pelbefen.TempAnalyse.Report.Printing;
	public class popupReportC :  Form
	{
		private Label label2;
		private Label label1;
		private ListView listView1;
		private Button button1;
		private Button button2;
		private Button btn_printReport;
		private Button btn_printSetting;
		private ReportDocument printDocument;
		private PageSetupDialog printSetup;
		private PrintPreviewDialog printPreview;
		private NPlot.Windows.PlotSurface2D plotSurface2D1;
		private string record;
		private Label lxl_roomno;
		private Label label3; 
		/// <summary>
		/// One report object is reused by every print click; its record, room, time range and image
		/// are overwritten each time.
		/// </summary>
		ObjReport objReport = new ObjReport();
		private Button btn_pre;
		private PrintDialog printDialog1;

		private string RoomNo;

		private DataSet dataSet;
		/*Excel变量的声明*/ 
		private string tempFile;  //临时文件地址
        	/// <summary>
        	/// Excel instance used by RunThread only, separate from the excel field used by the
        	/// export button.
        	/// </summary>
        	internal Variant excelObj;   //Excel对象
                /// <summary>
                /// Export worker started by button1_Click to run addExcelBody.
                /// </summary>
                private Thread thread; //线程
		/// <summary>
		/// Excel application created by button1_Click, written first by addExcelHeader on the UI
		/// thread and then by addExcelBody on the worker.
		/// </summary>
		private Variant excel; 
		/// <summary>
		/// Shared write cursor: addExcelHeader leaves rowIndex at 3, and addExcelBody increments it
		/// before each row, so data starts at row 4.
		/// </summary>
		private int rowIndex, colIndex;
		private Container components = null;

		/// <summary>
		/// FillData must run here, because the Load handler and DrawChart read dataSet.Tables[1] as
		/// soon as the form loads.
		/// </summary>
		public popupReportC(string record,string RoomNo) :  base()
		{

			InitializeComponent();

			SorterClass customSorter = new SorterClass();
            	
            		this.listView1.ListViewItemSorter = customSorter;
            		customSorter.SortOrder = SortOrder.Ascending;



			this.record = record;
			this.RoomNo = RoomNo;
			FillData();	
		}

		protected override void  Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(popupReportC));
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.listView1 = new System.Windows.Forms.ListView();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.btn_printReport = new System.Windows.Forms.Button();
			this.btn_printSetting = new System.Windows.Forms.Button();
			this.printDocument = new ReportPrinting.ReportDocument();
			this.printSetup = new System.Windows.Forms.PageSetupDialog();
			this.printPreview = new System.Windows.Forms.PrintPreviewDialog();
			this.plotSurface2D1 = new NPlot.Windows.PlotSurface2D();
			this.lxl_roomno = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.btn_pre = new System.Windows.Forms.Button();
			this.printDialog1 = new System.Windows.Forms.PrintDialog();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(72, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(264, 23);
			this.label2.TabIndex = 1;
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 23);
			this.label1.TabIndex = 5;
			this.label1.Text = "申请号：";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// listView1
			// 
			this.listView1.AllowColumnReorder = true;
			this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.Location = new System.Drawing.Point(8, 240);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(544, 168);
			this.listView1.TabIndex = 6;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button1.Location = new System.Drawing.Point(352, 416);
			this.button1.Name = "button1";
			this.button1.TabIndex = 7;
			this.button1.Text = "导出EXCEL";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button2.Location = new System.Drawing.Point(440, 416);
			this.button2.Name = "button2";
			this.button2.TabIndex = 8;
			this.button2.Text = "关闭";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// btn_printReport
			// 
			this.btn_printReport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btn_printReport.Image = ((System.Drawing.Image)(resources.GetObject("btn_printReport.Image")));
			this.btn_printReport.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btn_printReport.Location = new System.Drawing.Point(16, 416);
			this.btn_printReport.Name = "btn_printReport";
			this.btn_printReport.Size = new System.Drawing.Size(88, 23);
			this.btn_printReport.TabIndex = 9;
			this.btn_printReport.Text = "打印报表";
			this.btn_printReport.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btn_printReport.Click += new System.EventHandler(this.btn_printReport_Click);
			// 
			// btn_printSetting
			// 
			this.btn_printSetting.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btn_printSetting.Location = new System.Drawing.Point(216, 416);
			this.btn_printSetting.Name = "btn_printSetting";
			this.btn_printSetting.TabIndex = 10;
			this.btn_printSetting.Text = "打印设置";
			this.btn_printSetting.Visible = false;
			this.btn_printSetting.Click += new System.EventHandler(this.btn_printSetting_Click);
			// 
			// printDocument
			// 
			this.printDocument.Body = null;
			this.printDocument.DocumentUnit = System.Drawing.GraphicsUnit.Inch;
			this.printDocument.PageFooter = null;
			this.printDocument.PageFooterMaxHeight = 1F;
			this.printDocument.PageHeader = null;
			this.printDocument.PageHeaderMaxHeight = 1F;
			this.printDocument.ReportMaker = null;
			this.printDocument.ResetAfterPrint = true;
			// 
			// printSetup
			// 
			this.printSetup.Document = this.printDocument;
			// 
			// printPreview
			// 
			this.printPreview.AutoScrollMargin = new System.Drawing.Size(0, 0);
			this.printPreview.AutoScrollMinSize = new System.Drawing.Size(0, 0);
			this.printPreview.ClientSize = new System.Drawing.Size(400, 300);
			this.printPreview.Document = this.printDocument;
			this.printPreview.Enabled = true;
			this.printPreview.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreview.Icon")));
			this.printPreview.Location = new System.Drawing.Point(245, 17);
			this.printPreview.MinimumSize = new System.Drawing.Size(375, 250);
			this.printPreview.Name = "printPreview";
			this.printPreview.TransparencyKey = System.Drawing.Color.Empty;
			this.printPreview.Visible = false;
			// 
			// plotSurface2D1
			// 
			this.plotSurface2D1.AllowSelection = true;
			this.plotSurface2D1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.plotSurface2D1.AutoScaleAutoGeneratedAxes = false;
			this.plotSurface2D1.AutoScaleTitle = false;
			this.plotSurface2D1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.plotSurface2D1.Cursor = System.Windows.Forms.Cursors.Cross;
			this.plotSurface2D1.Legend = null;
			this.plotSurface2D1.Location = new System.Drawing.Point(8, 32);
			this.plotSurface2D1.Name = "plotSurface2D1";
			this.plotSurface2D1.Padding = 10;
			this.plotSurface2D1.PlotBackColor = System.Drawing.Color.White;
			this.plotSurface2D1.ShowCoordinates = false;
			this.plotSurface2D1.Size = new System.Drawing.Size(544, 200);
			this.plotSurface2D1.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			this.plotSurface2D1.TabIndex = 11;
			this.plotSurface2D1.Title = "";
			this.plotSurface2D1.TitleFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.plotSurface2D1.XAxis1 = null;
			this.plotSurface2D1.XAxis2 = null;
			this.plotSurface2D1.YAxis1 = null;
			this.plotSurface2D1.YAxis2 = null;
			// 
			// lxl_roomno
			// 
			this.lxl_roomno.Location = new System.Drawing.Point(464, 8);
			this.lxl_roomno.Name = "lxl_roomno";
			this.lxl_roomno.Size = new System.Drawing.Size(88, 23);
			this.lxl_roomno.TabIndex = 12;
			this.lxl_roomno.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(376, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 23);
			this.label3.TabIndex = 13;
			this.label3.Text = " 处理库号：";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btn_pre
			// 
			this.btn_pre.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btn_pre.Location = new System.Drawing.Point(120, 416);
			this.btn_pre.Name = "btn_pre";
			this.btn_pre.TabIndex = 14;
			this.btn_pre.Text = "打印预览";
			this.btn_pre.Visible = false;
			this.btn_pre.Click += new System.EventHandler(this.btn_pre_Click);
			// 
			// printDialog1
			// 
			this.printDialog1.AllowSelection = true;
			this.printDialog1.AllowSomePages = true;
			// 
			// popupReportC
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(568, 445);
			this.Controls.Add(this.btn_pre);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lxl_roomno);
			this.Controls.Add(this.plotSurface2D1);
			this.Controls.Add(this.btn_printSetting);
			this.Controls.Add(this.btn_printReport);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Name = "popupReportC";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "结果查询详细";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.popupReportC_Closing);
			this.Load += new System.EventHandler(this.popupReportC_Load);
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Writes all of Tables[1] to a fresh workbook, including its last column, with column
		/// names in row 1 and data from row 2; Excel cells are 1-based, so both indexes start at 1.
		/// </summary>
		private void RunThread()
		{
			this.button1.Enabled = false;
			this.Cursor = Cursors.AppStarting;
			excelObj = Variant.CreateComInstance("Excel.Application");
			Variant workBooks = Variant.CreateInstance(excelObj["Workbooks"]);
			workBooks.InvokeMethod("Add", true);
			int colIndex = 1;
			foreach(DataColumn dataColumn in dataSet.Tables[1].Columns)
			{
				
				Variant cell = Variant.CreateInstance(excelObj["Cells", 1,  colIndex++]);
				cell["Value"] = dataColumn.ColumnName;
			}
			int rowIndex = 2, bodyColIndex = 0;
			foreach(DataRow dataRow in dataSet.Tables[1].Rows)
			{
				bodyColIndex = 1;
				foreach(DataColumn dataColumn in dataRow.Table.Columns)
				{
					Variant cell = Variant.CreateInstance(excelObj["Cells", rowIndex, bodyColIndex++]);
					cell["Value"] = dataRow[dataColumn.ColumnName].ToString();
				}
				rowIndex++;
			}

			excelObj["Visible"] = true;
			excelObj.InvokeMethod("Quit");
			Console.WriteLine("Excel has " + dataSet.Tables[1].Rows.Count.ToString() + " Rows");
			this.button1.Enabled = true;
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// The record string is both the key passed to getExcelDs and the text shown in label2.
		/// </summary>
		private void  FillData()
		{
			ConvertRow cv = new ConvertRow();
			dataSet = cv.getExcelDs(record);
			this.label2.Text = record;

		}

		/// <summary>
		/// Column 0 becomes the item text and every other column becomes a subitem, the last one
		/// included. Example: with 4 columns you get the text plus 3 subitems, but Load creates
		/// only 3 headers, so the last subitem has no visible column.
		/// </summary>
		private ListViewItem GetListItem(DataRow dataRow)
		{
			//创建ListView列表项
			ListViewItem newListViewItem = new ListViewItem(); 
			newListViewItem.Text = dataRow[0].ToString();

			//往列表项添加列表子项
			for(int i=1;i<dataRow.Table.Columns.Count;i++) //添加量列
			{
				newListViewItem.SubItems.Add(dataRow[i].ToString());
			}

			return newListViewItem;
		}

		/// <summary>
		/// 将数据填充到表格中
		/// </summary>
		/// <returns name="void"></returns>
		private void popupReportC_Load(object sender, System.EventArgs e)
		{
			this.listView1.Columns.Clear();
			int m= 0;//表头的序号

			//获取表头数据
			foreach(DataColumn dataColumn in dataSet.Tables[1].Columns)
			{
				ColumnHeader vColumnHeader = new ColumnHeader();
				vColumnHeader.Text = dataColumn.ColumnName;
				// The last column holds the point-state code that DrawReadings reads, so no header
				// is added for it.
				if(m==this.dataSet.Tables[1].Columns.Count-1)
				{
					vColumnHeader.Width =0;
				}
				else
				{
					// 16 pixels per character of the column name; a two-character name gives 32.
					vColumnHeader.Width = vColumnHeader.Text.Length*16;
					this.listView1.Columns.Add(vColumnHeader);
				}
				m+=1;
			}

			//获取表内容数据
			this.listView1.Items.Clear();
			foreach(DataRow dataRow in dataSet.Tables[1].Rows)
			{
				// Column 0 is resized on every row, so the last row's first value decides it: 8
				// pixels per character, so 19 characters give 152. This needs Tables[1] to have at
				// least two columns, or Columns[0] does not exist.
				this.listView1.Columns[0].Width = dataRow[0].ToString().Length*8;
				ListViewItem listItem = GetListItem(dataRow);
				this.listView1.Items.Add(listItem);
			}
			DrawChart(dataSet);
			lxl_roomno.Text=RoomNo+"号处理库";
		}

		/// <summary>
		/// 将数据导出到excel
		/// </summary>
		/// <returns name="void"></returns>
		private void button1_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Each export starts a new Excel instance working on a fresh copy of
				// data\normal.xls.
				excel = Variant.CreateComInstance("Excel.Application");

				//若数据已着存在模板则覆盖，不存在则创建临时文件
				tempFile = Config.CurrentDirectory +"\\rule\\temp.xls";
				// An existing temp file is first made writable and then deleted, because the Copy
				// below is called with overwrite false and would fail on an existing file. If the
				// template is missing, the IOException handler reports it.
				if(System.IO.File.Exists(tempFile))
				{
					System.IO.File.SetAttributes(tempFile, System.IO.FileAttributes.Normal);
					System.IO.File.Delete(tempFile);
					System.IO.File.Copy(Config.CurrentDirectory+"\\data\\normal.xls", tempFile,false);
				}
				else
				{
					//复制模板 生成应用程序用的临时文件。
					System.IO.File.Copy(Config.CurrentDirectory+"\\data\\normal.xls", tempFile,false);
				}

				Variant workBooks = Variant.CreateInstance(excel["Workbooks"]);
				workBooks.InvokeMethod("Open",tempFile);

				if(excel==null)
				{
					MessageBox.Show("您没有安装EXCEL"); 
				}
				else
				{
					this.Cursor = Cursors.AppStarting;
					this.button1.Enabled = false;
					// The header runs before the worker starts because it resets rowIndex and
					// colIndex, which the worker then advances; starting the worker first would
					// let both change the cursor at once.
					addExcelHeader();
					thread = new Thread(new ThreadStart(addExcelBody));//为线程构造新的委托
					thread.Priority = ThreadPriority.Lowest;
					thread.Start();           
				}
			}
			catch(COMException)
			{
				excel = null;
				MessageBox.Show("您没有安装EXCEL");
			}
			catch(System.ArgumentNullException)
			{
				MessageBox.Show("您没有安装EXCEL");
			}
			catch(System.IO.IOException ex)
			{
				MessageBox.Show("导出出现异常" + ex.Message,"错误");
			}
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Plots columns 1 to Count-2 against the column named 时间, leaving out column 0 and the
		/// last column. Example: with 5 columns, columns 1–3 become 3 series.
		/// </summary>
		private void PaintChart(DataTable pTable)
		{
			this.plotSurface2D1.Clear();
			//画出背景
			Grid grid = new Grid();
			grid.VerticalGridType = Grid.GridType.Fine;
			grid.HorizontalGridType = Grid.GridType.Fine;
			this.plotSurface2D1.Add(grid);

			int colCount = pTable.Columns.Count-2;//不仅仅包含公式数据，还包含未生成的数据
			int rowCount = pTable.Rows.Count;
			
			System.DateTime[] XPos=new System.DateTime[rowCount];
			float[][] YPos=new float[colCount][] ;
			for(int i = 0; i < colCount; ++ i)
				YPos[i] = new float[rowCount];

		for(int i = 0; i < rowCount; ++ i)
			XPos[i] = Convert.ToDateTime(pTable.Rows[i]["时间"]);



			float minValue = 100;
			float maxValue = 0;

			//获取纵坐标数据及纵坐标最大/小值
			for(int i = 0; i < colCount; ++ i)
			{
				for(int j = 0; j < pTable.Rows.Count; ++ j)
				{
					try
					{
						// A cell that cannot be converted, DBNull included, takes the previous
						// row's value, or 0 on the first row, so 20, null, 22 becomes 20, 20, 22.
						YPos[i][j] = Convert.ToSingle(pTable.Rows[j][i+1]);
					}
					catch
					{
						if(j>0)
						{
							YPos[i][j]=YPos[i][j-1];
						}
						else
						{
							YPos[i][j]=0;
						}
					}
					// minValue keeps the smaller of 100 and the lowest reading, and maxValue
					// keeps the larger of 0 and the highest reading. The axis then
					// pads each of them by 5 unless the value was never moved.
					minValue = minValue<YPos[i][j] ? minValue :YPos[i][j];
					maxValue = maxValue>YPos[i][j] ? maxValue : YPos[i][j];
				}
			}

			LinePlot[] linePlots = new LinePlot[colCount];
			if(rowCount>0)
			{
				for(int i = 0; i < colCount; ++ i)
				{
					linePlots[i] = new LinePlot();
					linePlots[i].AbscissaData = XPos;
					linePlots[i].OrdinateData = YPos[i];
					linePlots[i].Color = DegreeStuct.getColor(i);
					linePlots[i].Pen.Width = 2.0f;
					linePlots[i].Label = pTable.Columns[i+1].ColumnName;		
					this.plotSurface2D1.Add(linePlots[i]);
				}			
				this.plotSurface2D1.XAxis1.WorldMin = XPos[0].Ticks;
				this.plotSurface2D1.XAxis1.WorldMax = XPos[XPos.Length-1].Ticks;
				this.plotSurface2D1.XAxis1.NumberFormat = "HH:MM";
				// Example: readings between 12 and 30 give an axis from 7 to 35. If every reading
				// is 100 or more, minValue stays 100 and the axis starts at 0.
				this.plotSurface2D1.YAxis1.WorldMin = minValue==100?0:minValue - 5;
				this.plotSurface2D1.YAxis1.WorldMax = maxValue==0?100:maxValue + 5;
			}
			else
			{
				// With no rows, a white point labelled 无 keeps the axes present, with a 0–100
				// range at the current time.
				LinePlot sampleLinePlot = new LinePlot();
				sampleLinePlot.AbscissaData=new float[1];
				sampleLinePlot.OrdinateData=new float[1];
				sampleLinePlot.Color = Color.White;
				sampleLinePlot.Label = "无";
				this.plotSurface2D1.Add(sampleLinePlot);
				this.plotSurface2D1.XAxis1.WorldMin = System.DateTime.Now.Ticks;
				this.plotSurface2D1.XAxis1.WorldMax = System.DateTime.Now.Ticks;
				this.plotSurface2D1.XAxis1.NumberFormat = "HH:MM";
				this.plotSurface2D1.YAxis1.WorldMin = 0;
				this.plotSurface2D1.YAxis1.WorldMax = 100;
			}			
			
			//设置边框格式
			this.plotSurface2D1.Legend = new Legend();
			this.plotSurface2D1.Legend.AttachTo(NPlot.PlotSurface2D.XAxisPosition.Top, NPlot.PlotSurface2D.YAxisPosition.Left);
			this.plotSurface2D1.PlotBackColor=Color.Beige;
			this.plotSurface2D1.BackColor=SystemColors.Window;

			//绘图
			this.plotSurface2D1.Refresh();
		}

		#region 报表打印
		/// <summary>
		/// Draws the chart as it is now into a bitmap the size of the control, then hands it, with
		/// Tables[1], the record and the room number, to ReportInterface as the document's
		/// ReportMaker. Both print paths call this first so the output matches the screen.
		/// </summary>
		private void DoprintInit()
		{
			Bitmap bitMap = new Bitmap(this.plotSurface2D1.Width,this.plotSurface2D1.Height);
			Size printSize = new Size(this.plotSurface2D1.Width,this.plotSurface2D1.Height);
			using(Graphics graphics = Graphics.FromImage(bitMap))
				plotSurface2D1.Draw(graphics,new Rectangle(new Point(0,0),printSize));

			this.printDocument.ReportMaker = new ReportInterface(dataSet.Tables[1],bitMap, record,RoomNo);

		}
		private void DoprintPre()
		{
			//打印绘制
			this.DoprintInit();
			// A new preview dialog is created on every call because the finally block disposes the
			// one it used.
			this.printPreview = new PrintPreviewDialog();
			this.printPreview.Document = this.printDocument;
			try
			{
				this.printPreview.ShowDialog();	
			}
			catch(InvalidPrinterException ex)
			{
				MessageBox.Show(ex.Message,"错误");
			}
			catch(Exception ex)
			{
				MessageBox.Show("打印出现异常" + ex.Message,"错误Exception");
			}
			finally
			{
				//释放打印相关资源
				this.printPreview.Dispose();
				this.printPreview.Close();
			}
		}

		private void Doprint()
		{
			//打印绘制
			this.DoprintInit();
			PrintDocument pd = this.printDocument;
			this.printDialog1.Document = pd;
			this.printDialog1.AllowSomePages = true;
			// The document is printed only if the user confirms the dialog with OK.
			DialogResult result = printDialog1.ShowDialog();
			if (result == DialogResult.OK) 
			{
				pd.Print();
			}
		}


		private void btn_printSetting_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Page setup edits the settings of printDocument, which both preview and print
				// use.
				this.printSetup.ShowDialog();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message,"错误");
			}
		}
		#endregion

		private void popupReportC_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		/// <summary>
		/// Runs on the worker thread. Each row moves rowIndex down by one and writes columns from 1
		/// until colIndex reaches Count-1, so the state column is left out. Example: with 5
		/// columns, Excel columns 1–4 are filled.
		/// </summary>
		public  void addExcelBody()
		{
			foreach (DataRow row in dataSet.Tables[1].Rows)
			{
				rowIndex++;
				colIndex = 0;
				foreach(DataColumn column in dataSet.Tables[1].Columns) {
					if(colIndex == dataSet.Tables[1].Columns.Count -1)
					{
						break;
					}
					colIndex++;
					Variant cell1 = Variant.CreateInstance(excel["Cells", rowIndex, colIndex]);
					cell1["Value"] = row[column.ColumnName].ToString();
				}
			}
			excel["Visible"] = true;
			// Controls belong to the UI thread, so the cursor and the export button are reset there.
			if(this.IsHandleCreated)
				this.BeginInvoke(new MethodInvoker(delegate { this.Cursor = Cursors.Default; this.button1.Enabled = true; }));
			// Leaves the Excel window under the user's control, open for them to edit or save.
			excel["UserControl"] = true;
			thread.Abort();
		}

		/// <summary>
		/// Row 1 holds the record, row 2 the time of export in the short date/time format of the
		/// current culture, and row 3 the column names, without the last column; the record also
		/// becomes the Excel window caption.
		/// </summary>
		private void addExcelHeader()
		{
			rowIndex = 3;
			colIndex = 0;

			excel["Caption"] = record;

			//写如表头信息
			Variant cell0 = Variant.CreateInstance(excel["Cells", 1, 1]);
			cell0["Value"] = "单号  " + record;

			Variant cell1 = Variant.CreateInstance(excel["Cells", 2, 1]);
			cell1 ["Value"] = "生成时间 " + DateTime.Now.ToString("g");

			foreach(DataColumn column in dataSet.Tables[1].Columns)
			{
				if(colIndex == dataSet.Tables[1].Columns.Count -1)
				{
					break;
				}
				colIndex++;
				Variant cell = Variant.CreateInstance(excel["Cells", 3, colIndex]);
				cell ["Value"] = column.ColumnName;
			}
		}
		private void btn_pre_Click(object sender, System.EventArgs e)
		{
			this.DoprintPre();	
		}
		private void DrawChart(DataSet dataSet)
		{
			/*时间序列设置*/ 
			this.plotSurface2D1.Clear();
   
			Grid grid = new Grid();
			grid.VerticalGridType = Grid.GridType.Fine;
			grid.HorizontalGridType = Grid.GridType.Fine;
			this.plotSurface2D1.Add(grid);





			// The hidden placeholder is always added first, so the X and Y axes exist with a
			// default range; DrawReadings then overwrites those ranges when there is data.
			DrawEmptyAxes(plotSurface2D1);
			// The gap-aware series are drawn only when Tables[1] has readings. Otherwise only the
			// invisible placeholder is drawn, so the chart shows an empty 0–100 axis at the
			// current time.
			if(dataSet.Tables[1].Rows.Count>0) //当有读数
				DrawReadings(dataSet, plotSurface2D1);
			this.plotSurface2D1.Legend = new Legend();
			this.plotSurface2D1.Legend.AttachTo(NPlot.PlotSurface2D.XAxisPosition.Top,NPlot.PlotSurface2D.YAxisPosition.Left);
			this.plotSurface2D1.PlotBackColor=Color.Beige;
			this.plotSurface2D1.BackColor=SystemColors.Window;
			this.plotSurface2D1.Refresh();

			
		}


		private void DrawEmptyAxes(NPlot.Windows.PlotSurface2D plotSurface)
		{

			LinePlot sampleLinePlot = new LinePlot();
			sampleLinePlot.AbscissaData = new DateTime[]{ DateTime.Now};
			sampleLinePlot.OrdinateData = new Single[]{ 0};
			sampleLinePlot.Color = Color.White;
			sampleLinePlot.ShowInLegend = false;
			plotSurface.Add(sampleLinePlot);
			plotSurface.XAxis1.WorldMin = DateTime.Now.Ticks;
			plotSurface.XAxis1.WorldMax = DateTime.Now.Ticks;

			// The "t" format shows each axis label as a short time.
			plotSurface.XAxis1.NumberFormat = "t";

			plotSurface.YAxis1.WorldMin = 0;
			plotSurface.YAxis1.WorldMax = 100;
		}

		/// <summary>
		/// Each reading column gets its own run of LinePlots, one per segment. The Hashtable maps
		/// the column index to its current segment. A New state starts a segment, while Exist and
		/// CrackSection extend it. The first non-null reading of a column must be New, because
		/// linePlotList[i] is null until then.
		/// </summary>
		private void DrawReadings(DataSet dataSet, NPlot.Windows.PlotSurface2D plotSurface)
		{
			Hashtable linePlotList = new Hashtable();
			double maxValue = Double.MinValue;
			double minValue = Double.MaxValue;
			foreach(DataRow detailRow in dataSet.Tables[1].Rows)
			{
				for(int i = 1; i < dataSet.Tables[1].Columns.Count - 1; ++ i)
				{
					// Null readings are neither plotted nor counted in the min/max.
					if ( Convert.IsDBNull( detailRow[i] ) )
						continue;

					System.DateTime time = Convert.ToDateTime(detailRow[0]);
					DataStorePump.PointState pointState =
						(DataStorePump.PointState)Convert.ToInt32(detailRow[dataSet.Tables[1].Columns.Count-1]);
					double degree = Convert.ToDouble(detailRow[i]);
					
					switch(pointState)
					{
						case DataStorePump.PointState.New:
							LinePlot linePlot = new LinePlot();
							linePlot.AbscissaData = new ArrayList();
							linePlot.OrdinateData = new ArrayList();
							linePlot.Label = dataSet.Tables[1].Columns[i].ColumnName;
							linePlot.Pen.Width = 2.0f;
							linePlot.Color = DegreeStuct.getColor(i);
							
							plotSurface.Add(linePlot);

							// 为了避免为clodsection的部分生成legend
							linePlot.ShowInLegend = false;
							if(!linePlotList.Contains(i))
								linePlot.ShowInLegend = true;
							else
							{
								// When a column already has a segment, a red dashed line joins its
								// last point to the new point. Example: if the last point is 20.5
								// at time t1 and the new one is 22 at time t2, the dash runs from
								// (t1, 20.5) to (t2, 22).
								LinePlot lastLinePlot = (LinePlot)linePlotList[i];
								LinePlot secondLinePlot = new LinePlot();
								System.DateTime lastTime = (System.DateTime)((ArrayList)lastLinePlot.AbscissaData)[((ArrayList)lastLinePlot.AbscissaData).Count-1];
								double lastDegree = (double)((ArrayList)lastLinePlot.OrdinateData)[((ArrayList)lastLinePlot.OrdinateData).Count-1];
							
								secondLinePlot.AbscissaData = new object[]{lastTime,time};
								secondLinePlot.OrdinateData = new object[]{lastDegree,degree};
								secondLinePlot.ShowInLegend = false;
								secondLinePlot.Color = Color.Red;
								secondLinePlot.Pen.Width = 2.0f;
								secondLinePlot.Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
								plotSurface.Add(secondLinePlot);

							}
							
							// Replacing the stored plot makes later Exist and CrackSection rows
							// extend the new segment instead of the old one.
							linePlotList[i] = linePlot;
							((ArrayList)linePlot.AbscissaData).Add(time);
							((ArrayList)linePlot.OrdinateData).Add(degree);
							break;
						case DataStorePump.PointState.Exist:
							((ArrayList)((LinePlot)linePlotList[i]).AbscissaData).Add(time);
							((ArrayList)((LinePlot)linePlotList[i]).OrdinateData).Add(degree);
							break;
						case DataStorePump.PointState.CrackSection:
							((ArrayList)((LinePlot)linePlotList[i]).AbscissaData).Add(time);
							((ArrayList)((LinePlot)linePlotList[i]).OrdinateData).Add(degree);
							break;
					}

					if ( degree < minValue )
						minValue = degree;
					if ( degree > maxValue )
						maxValue = degree;

				}
			}


			//	当存在中断信息时，在图例中生成对应数据
			if(dataSet.Tables[0].Rows.Count!=0)
			{
				LinePlot tempSecondLinePlot = new LinePlot();
				tempSecondLinePlot.AbscissaData = new object[]{System.DateTime.Now};
				tempSecondLinePlot.OrdinateData = new object[]{minValue-5};
				tempSecondLinePlot.ShowInLegend = true;
				tempSecondLinePlot.Color = Color.Red;
				tempSecondLinePlot.Label = "中断检测段";
				tempSecondLinePlot.Pen.Width = 2.0f;
				tempSecondLinePlot.Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				plotSurface.Add(tempSecondLinePlot);
			}


			// The X range runs from the first row's time to the last row's, so the rows are
			// expected to be in time order.
			plotSurface.XAxis1.WorldMin = Convert.ToDateTime(dataSet.Tables[1].Rows[0][0]).Ticks;
			plotSurface.XAxis1.WorldMax = Convert.ToDateTime(dataSet.Tables[1].Rows[dataSet.Tables[1].Rows.Count-1][0]).Ticks;

			plotSurface.XAxis1.NumberFormat = "t";

			// Example: readings between 18 and 26 give a Y axis from 13 to 31.
			plotSurface.YAxis1.WorldMin = minValue - 5;
			plotSurface.YAxis1.WorldMax = maxValue + 5;
		}

		/// <summary>
		/// Fills the shared report with the record, room, time range and a snapshot of the chart,
		/// then prints only if the dialog returns OK. Print errors are shown in a message box.
		/// </summary>
		private void btn_printReport_Click(object sender, System.EventArgs e)
		{
			PrintRecordDialog printDialog = new PrintRecordDialog();
			
			printDialog.Document = this.objReport;
			printDialog.Document.Record = record;
			printDialog.Document.RoomNo = RoomNo;

			if(dataSet.Tables[1].Rows.Count!=0)
			{
				// The time range comes from the last and first rows. An empty table falls back to
				// the full DateTime range.
				printDialog.Document.MaxTime = Convert.ToDateTime(dataSet.Tables[1].Rows[dataSet.Tables[1].Rows.Count-1][0]);
				printDialog.Document.MinTime = Convert.ToDateTime(dataSet.Tables[1].Rows[0][0]);
			}
			else
			{
				printDialog.Document.MaxTime = System.DateTime.MaxValue;
				printDialog.Document.MinTime = System.DateTime.MinValue;
			}


			Size printSize = new Size(this.plotSurface2D1.Width,this.plotSurface2D1.Height);
			Bitmap bitMap = new Bitmap(printSize.Width,printSize.Height);
			using(Graphics graphics = Graphics.FromImage(bitMap))
				plotSurface2D1.Draw(graphics,new Rectangle(new Point(0,0),printSize));

			printDialog.Document.Image = bitMap;

			DialogResult result = printDialog.ShowDialog();
			if ( result == DialogResult.OK ) 
			{
				try
				{
					printDialog.Document.Print();
				}
				catch(Exception ex)
				{
					MessageBox.Show("打印出现异常" + ex.Message,"错误Exception");
				}
			}	
		}
	}
}
