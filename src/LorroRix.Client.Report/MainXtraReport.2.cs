/*
 * Defines a landscape A4 report laid out in tenths of a millimetre. A page header holds event and
 * session cells plus a date label, and a page footer holds page info and an image loaded from
 * resources. A caller constructs the report, then calls SetGeneralInfos to replace the header
 * placeholder texts.
 */
using DevExpress.XtraReports.UI;

namespace LorroRix.Client.Report {

	public class MainXtraReport : XtraReport {
		private System.ComponentModel.IContainer components;
		private TopMarginBand TopMargin;
		private BottomMarginBand BottomMargin;
		private DetailBand Detail;
		private PageFooterBand PageFooter1;
		private XRPageInfo xrPageInfoNbPage;
		private XRPictureBox IxneLor;
		private PageHeaderBand PageHeader1;
		private XRLabel lblDate;
		private XRTable xrTable1;
		private XRTableRow xrTableRow1;
		private XRTableCell lblEvent;
		private XRTableCell lblSession;

		public MainXtraReport() {
			InitializeComponent();
		}

		/// <summary>
		/// A null name falls back to "Event" or "Session", but an empty string is kept. The date
		/// uses the "g" pattern, the current culture's short date and short time.
		/// </summary>
		public void SetGeneralInfos(string eventName, string sessionName, DateTime sessionDateLocal) {
			this.lblEvent.Text = eventName ?? "Event";
			this.lblSession.Text = sessionName ?? "Session";
			this.lblDate.Text = sessionDateLocal.ToString("g");
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainXtraReport));
			TopMargin = new TopMarginBand();
			BottomMargin = new BottomMarginBand();
			Detail = new DetailBand();
			PageFooter1 = new PageFooterBand();
			xrPageInfoNbPage = new XRPageInfo();
			IxneLor = new XRPictureBox();
			PageHeader1 = new PageHeaderBand();
			lblDate = new XRLabel();
			xrTable1 = new XRTable();
			xrTableRow1 = new XRTableRow();
			lblEvent = new XRTableCell();
			lblSession = new XRTableCell();
			((System.ComponentModel.ISupportInitialize)(xrTable1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// TopMargin
			// 
			TopMargin.Dpi = 254F;
			TopMargin.HeightF = 99F;
			TopMargin.Name = "TopMargin";
			// 
			// BottomMargin
			// 
			BottomMargin.Dpi = 254F;
			BottomMargin.HeightF = 99F;
			BottomMargin.Name = "BottomMargin";
			// 
			// Detail
			// 
			Detail.Dpi = 254F;
			Detail.HeightF = 264.2291F;
			Detail.HierarchyPrintOptions.Indent = 50.8F;
			Detail.Name = "Detail";
			// 
			// PageFooter1
			// 
			PageFooter1.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
			xrPageInfoNbPage,
			IxneLor});
			PageFooter1.Dpi = 254F;
			PageFooter1.Name = "PageFooter1";
			// 
			// xrPageInfoNbPage
			// 
			xrPageInfoNbPage.Dpi = 254F;
			xrPageInfoNbPage.LocationFloat = new DevExpress.Utils.PointFloat(2518F, 1.879978E-14F);
			xrPageInfoNbPage.Name = "xrPageInfoNbPage";
			xrPageInfoNbPage.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
			xrPageInfoNbPage.SizeF = new System.Drawing.SizeF(254F, 99F);
			xrPageInfoNbPage.StylePriority.UseTextAlignment = false;
			xrPageInfoNbPage.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
			// 
			// IxneLor
			// 
			IxneLor.Dpi = 254F;
			IxneLor.ImageSource = new DevExpress.XtraPrinting.Drawing.ImageSource("img", resources.GetString("IxneLor.ImageSource"));
			IxneLor.LocationFloat = new DevExpress.Utils.PointFloat(0F, 3.759955E-14F);
			IxneLor.Name = "IxneLor";
			IxneLor.SizeF = new System.Drawing.SizeF(319.6166F, 100F);
			IxneLor.Sizing = DevExpress.XtraPrinting.ImageSizeMode.ZoomImage;
			// 
			// PageHeader1
			// 
			PageHeader1.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
			lblDate,
			xrTable1});
			PageHeader1.Dpi = 254F;
			PageHeader1.Name = "PageHeader1";
			// 
			// lblDate
			// 
			lblDate.Dpi = 254F;
			lblDate.LocationFloat = new DevExpress.Utils.PointFloat(2353.958F, 0F);
			lblDate.Multiline = true;
			lblDate.Name = "lblDate";
			lblDate.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
			lblDate.SizeF = new System.Drawing.SizeF(418.042F, 99F);
			lblDate.StylePriority.UseTextAlignment = false;
			lblDate.Text = "Session date";
			lblDate.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
			// 
			// xrTable1
			// 
			xrTable1.Dpi = 254F;
			xrTable1.LocationFloat = new DevExpress.Utils.PointFloat(0F, 0F);
			xrTable1.Name = "xrTable1";
			xrTable1.Rows.AddRange(new DevExpress.XtraReports.UI.XRTableRow[] {
			xrTableRow1});
			xrTable1.SizeF = new System.Drawing.SizeF(1693.271F, 100F);
			// 
			// xrTableRow1
			// 
			xrTableRow1.Cells.AddRange(new DevExpress.XtraReports.UI.XRTableCell[] {
			lblEvent,
			lblSession});
			xrTableRow1.Dpi = 254F;
			xrTableRow1.Name = "xrTableRow1";
			xrTableRow1.Weight = 0.2987012987012987D;
			// 
			// lblEvent
			// 
			lblEvent.Dpi = 254F;
			lblEvent.Font = new DevExpress.Drawing.DXFont("Arial", 14F, DevExpress.Drawing.DXFontStyle.Bold);
			lblEvent.Multiline = true;
			lblEvent.Name = "lblEvent";
			lblEvent.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
			lblEvent.StylePriority.UseFont = false;
			lblEvent.StylePriority.UseTextAlignment = false;
			lblEvent.Text = "Event Name";
			lblEvent.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			lblEvent.Weight = 801.62494449636071D;
			// 
			// lblSession
			// 
			lblSession.Dpi = 254F;
			lblSession.Font = new DevExpress.Drawing.DXFont("Arial", 14F, DevExpress.Drawing.DXFontStyle.Bold);
			lblSession.Multiline = true;
			lblSession.Name = "lblSession";
			lblSession.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
			lblSession.StylePriority.UseFont = false;
			lblSession.StylePriority.UsePadding = false;
			lblSession.StylePriority.UseTextAlignment = false;
			lblSession.Text = "Session Name";
			lblSession.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			lblSession.Weight = 891.64574642160802D;
			// 
			// MainXtraReport
			// 
			Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
			TopMargin,
			BottomMargin,
			Detail,
			PageFooter1,
			PageHeader1});
			DisplayName = "Empty";
			Dpi = 254F;
			Font = new DevExpress.Drawing.DXFont("Arial", 9.75F);
			Landscape = true;
			Margins = new DevExpress.Drawing.DXMargins(99F, 99F, 99F, 99F);
			PageHeight = 2100;
			PageWidth = 2970;
			PaperKind = DevExpress.Drawing.Printing.DXPaperKind.A4;
			ReportUnit = DevExpress.XtraReports.UI.ReportUnit.TenthsOfAMillimeter;
			SnapGridSize = 31.75F;
			Version = "22.1";
			((System.ComponentModel.ISupportInitialize)(xrTable1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
	}
}
