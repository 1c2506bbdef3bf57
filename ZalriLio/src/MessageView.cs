/*
 * Shows an AnalysisMessageTarget's list in a grid with columns bound to the TimeStamp, Severity,
 * MessageSource and Description properties of the messages. The grid is rebound whenever the
 * target reports that its list has become non-empty. CustomColumnDisplayText replaces the Severity
 * value with a localized word, and CustomDrawCell then paints the cells itself, adding the
 * severity icon and right-aligning the time. The owner sets the icons, and each one defaults to
 * none.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZalriLio.Exceptions.Analysis;
using ZalriLio.ExceptionHunter.UI.Messages;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Image=System.Drawing.Image;
using RectangleF=System.Drawing.RectangleF;
using Point=System.Drawing.Point;
using Size=System.Drawing.Size;
using Rectangle=System.Drawing.Rectangle;
using StringFormat=System.Drawing.StringFormat;
using StringFormatFlags=System.Drawing.StringFormatFlags;
using StringAlignment=System.Drawing.StringAlignment;
using StringTrimming=System.Drawing.StringTrimming;
using SolidBrush=System.Drawing.SolidBrush;
using Font=System.Drawing.Font;
using FontStyle=System.Drawing.FontStyle;
using LinearGradientMode=System.Drawing.Drawing2D.LinearGradientMode;
using SystemColors=System.Drawing.SystemColors;

internal sealed class MessageView : UserControl
{
	public MessageView()
	{
		this.InitializeComponent();
		this.Disposed += new EventHandler(this.OnDisposed);
	}

	/// <summary>
	/// Detaching here removes the handler, so the target's delegate no longer refers to this view.
	/// </summary>
	private void OnDisposed(object sender, EventArgs e)
	{
		this.SetMessageList(null);
	}

	public AnalysisMessageTarget GetMessageList()
	{
		return this.m_MessageList;
	}

	public void SetMessageList(AnalysisMessageTarget value)
	{
		// The old handler is removed before the new target is stored, so a replaced target never
		// calls back into this view; passing null only unbinds the grid.
		if (this.m_MessageList != null)
		{
			this.m_MessageList.RemoveNonEmptyHandler(new EventHandler(this.RefreshDataSource));
			this.m_MessagesGrid.DataSource = null;
		}
		this.m_MessageList = value;
		if (this.m_MessageList != null)
		{
			this.m_MessageList.AddNonEmptyHandler(new EventHandler(this.RefreshDataSource));
			this.m_MessagesGrid.DataSource = this.m_MessageList.GetMessages();
		}
	}

	public Image GetInfoIcon()
	{
		return this.m_InfoIcon;
	}

	public void SetInfoIcon(Image value)
	{
		this.m_InfoIcon = value;
	}

	public Image GetWarningIcon()
	{
		return this.m_WarningIcon;
	}

	public void SetWarningIcon(Image value)
	{
		this.m_WarningIcon = value;
	}

	public Image GetErrorIcon()
	{
		return this.m_ErrorIcon;
	}

	public void SetErrorIcon(Image value)
	{
		this.m_ErrorIcon = value;
	}

	void RefreshDataSource(object sender, EventArgs e)
	{
		// Setting null first makes the next assignment a real change, so the grid rebinds even
		// though the same list is set again.
		this.m_MessagesGrid.DataSource = null;
		this.m_MessagesGrid.DataSource = this.m_MessageList.GetMessages();
	}

	private void OnCustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
	{
		e.Handled = false;
		IMessage message = this.m_MessagesGridView.GetRow(e.RowHandle) as IMessage;
		if (message != null)
		{
			bool flag = false;
			Image img = null;
			string str;
			StringTrimming none = StringTrimming.EllipsisCharacter;
			StringAlignment near = StringAlignment.Near;
			// These cases match the FieldName values set in InitializeComponent; if a field is
			// renamed there, that column falls through to plain drawing.
			switch (e.Column.FieldName)
			{
				case "TimeStamp":
					str = e.DisplayText;
					near = StringAlignment.Far;
					break;

				case "Severity":
					str = e.DisplayText;
					// flag marks the icon column: the text is shifted right to leave room for the
					// icon even when the severity has no icon.
					flag = true;
					switch (message.Severity)
					{
						case Severity.Information:
							img = this.GetInfoIcon();
							break;

						case Severity.Warning:
							img = this.GetWarningIcon();
							break;

						case Severity.Error:
							img = this.GetErrorIcon();
							break;
					}
					break;

				default:
					str = e.DisplayText;
					break;
			}
			if ((img != null) || (str != null))
			{
				Size size;
				if (flag && (img != null))
				{
					// The icon sits 2 pixels from the left edge and is centered vertically; for
					// example, a 16-pixel icon in a 20-pixel cell starts 2 pixels down.
					e.Graphics.DrawImage(img, (e.Bounds.Left + 2), (e.Bounds.Top + ((e.Bounds.Height - img.Height) / 2)), img.Width, img.Height);
				}
				if (str != null)
				{
					RectangleF tf2;
					SolidBrush brush = new SolidBrush(e.Appearance.ForeColor);
					Font font = new Font(e.Appearance.Font, FontStyle.Regular);
					StringFormat format = new StringFormat();
					try
					{
						format.Alignment = near;
						format.Trimming = none;
						format.LineAlignment = StringAlignment.Center;
						format.FormatFlags |= StringFormatFlags.NoWrap;
						tf2 = new RectangleF();
						Rectangle bounds = e.Bounds;
						// Text gets 2 pixels of padding on each side, or starts 20 pixels in after
						// the icon, so in the 90-pixel Type column the text box is 68 pixels wide.
						tf2.Location = new Point((bounds.Left + (flag ? 20 : 2)), e.Bounds.Top);
						bounds = e.Bounds;
						size = new Size((bounds.Width - (flag ? 22 : 4)), e.Bounds.Height);
						tf2.Size = size;
						e.Graphics.DrawString(str, font, brush, tf2, format);
					}
					finally
					{
						brush.Dispose();
						font.Dispose();
						format.Dispose();
					}
				}
				// Marking the event handled stops the grid from drawing the cell itself, so
				// default drawing only happens for rows that are not IMessage or that have no
				// text.
				e.Handled = true;
			}
		}
	}

	private void OnCustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
	{
		IMessage message = this.m_MessagesGridView.GetRow(e.RowHandle) as IMessage;
		if (message != null)
		{
			string fieldName = e.Column.FieldName;
			if (fieldName != null)
			{
				// Only the Severity column is relabelled; other columns keep the grid's text, and
				// severities outside the three cases keep their default text.
				if (!(fieldName == "Severity"))
				{
					return;
				}
				switch (message.Severity)
				{
					case Severity.Information:
						e.DisplayText = MessageStrings.GetInformation();
						break;

					case Severity.Warning:
						e.DisplayText = MessageStrings.GetWarning();
						break;

					case Severity.Error:
						e.DisplayText = MessageStrings.GetError();
						break;
				}
			}
		}
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (this.components != null))
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	void InitializeComponent()
	{
		this.m_MessagesGrid = new GridControl();
		this.m_MessagesGridView = new GridView();
		this.m_TimeColumn = new GridColumn();
		this.m_MessageTypeColumn = new GridColumn();
		this.m_MessageSourceColumn = new GridColumn();
		this.m_MessageColumn = new GridColumn();
		((ISupportInitialize)this.m_MessagesGrid).BeginInit();
		((ISupportInitialize)this.m_MessagesGridView).BeginInit();
		base.SuspendLayout();
		this.m_MessagesGrid.Dock = DockStyle.Fill;
		this.m_MessagesGrid.EmbeddedNavigator.Name = "";
		this.m_MessagesGrid.Location = new Point(0, 0);
		this.m_MessagesGrid.MainView = this.m_MessagesGridView;
		this.m_MessagesGrid.Name = "m_MessagesGrid";
		this.m_MessagesGrid.Size = new Size(940, 335);
		this.m_MessagesGrid.TabIndex = 0;
		this.m_MessagesGrid.ViewCollection.AddRange(new BaseView[] { this.m_MessagesGridView });
		this.m_MessagesGridView.Appearance.FocusedCell.BackColor = SystemColors.Highlight;
		this.m_MessagesGridView.Appearance.FocusedCell.Options.UseBackColor = true;
		this.m_MessagesGridView.Appearance.FocusedRow.BackColor = SystemColors.Highlight;
		this.m_MessagesGridView.Appearance.FocusedRow.ForeColor = SystemColors.HighlightText;
		this.m_MessagesGridView.Appearance.FocusedRow.Options.UseBackColor = true;
		this.m_MessagesGridView.Appearance.FocusedRow.Options.UseForeColor = true;
		this.m_MessagesGridView.Appearance.HeaderPanel.BackColor = System.Drawing.Color.FromArgb(251, 249, 246);
		this.m_MessagesGridView.Appearance.HeaderPanel.BackColor2 = System.Drawing.Color.FromArgb(232, 225, 207);
		this.m_MessagesGridView.Appearance.HeaderPanel.BorderColor = System.Drawing.Color.FromArgb(140, 116, 100);
		this.m_MessagesGridView.Appearance.HeaderPanel.GradientMode = LinearGradientMode.Vertical;
		this.m_MessagesGridView.Appearance.HeaderPanel.Options.UseBackColor = true;
		this.m_MessagesGridView.Appearance.HeaderPanel.Options.UseBorderColor = true;
		this.m_MessagesGridView.Appearance.HideSelectionRow.BackColor = SystemColors.Highlight;
		this.m_MessagesGridView.Appearance.HideSelectionRow.ForeColor = SystemColors.HighlightText;
		this.m_MessagesGridView.Appearance.HideSelectionRow.Options.UseBackColor = true;
		this.m_MessagesGridView.Appearance.HideSelectionRow.Options.UseForeColor = true;
		this.m_MessagesGridView.Appearance.SelectedRow.BackColor = SystemColors.Highlight;
		this.m_MessagesGridView.Appearance.SelectedRow.ForeColor = SystemColors.HighlightText;
		this.m_MessagesGridView.Appearance.SelectedRow.Options.UseBackColor = true;
		this.m_MessagesGridView.Appearance.SelectedRow.Options.UseForeColor = true;
		this.m_MessagesGridView.Columns.AddRange(new GridColumn[] { this.m_TimeColumn, this.m_MessageTypeColumn, this.m_MessageSourceColumn, this.m_MessageColumn });
		this.m_MessagesGridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
		this.m_MessagesGridView.GridControl = this.m_MessagesGrid;
		this.m_MessagesGridView.Name = "m_MessagesGridView";
		this.m_MessagesGridView.OptionsBehavior.FocusLeaveOnTab = true;
		this.m_MessagesGridView.OptionsCustomization.AllowColumnMoving = false;
		this.m_MessagesGridView.OptionsCustomization.AllowFilter = false;
		this.m_MessagesGridView.OptionsCustomization.AllowGroup = false;
		this.m_MessagesGridView.OptionsMenu.EnableColumnMenu = false;
		this.m_MessagesGridView.OptionsMenu.EnableFooterMenu = false;
		this.m_MessagesGridView.OptionsMenu.EnableGroupPanelMenu = false;
		this.m_MessagesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
		this.m_MessagesGridView.OptionsView.ShowGroupPanel = false;
		this.m_MessagesGridView.OptionsView.ShowIndicator = false;
		this.m_MessagesGridView.PaintStyleName = "Web";
		this.m_MessagesGridView.CustomColumnDisplayText += this.OnCustomColumnDisplayText;
		this.m_MessagesGridView.CustomDrawCell += this.OnCustomDrawCell;
		this.m_TimeColumn.Caption = "Time";
		this.m_TimeColumn.FieldName = "TimeStamp";
		this.m_TimeColumn.Name = "m_TimeColumn";
		this.m_TimeColumn.OptionsColumn.FixedWidth = true;
		this.m_TimeColumn.Visible = true;
		this.m_TimeColumn.VisibleIndex = 0;
		this.m_TimeColumn.Width = 0x73;
		this.m_MessageTypeColumn.Caption = "Type";
		this.m_MessageTypeColumn.FieldName = "Severity";
		this.m_MessageTypeColumn.Name = "m_MessageTypeColumn";
		this.m_MessageTypeColumn.OptionsColumn.AllowEdit = false;
		this.m_MessageTypeColumn.OptionsColumn.AllowFocus = false;
		this.m_MessageTypeColumn.OptionsColumn.FixedWidth = true;
		this.m_MessageTypeColumn.Visible = true;
		this.m_MessageTypeColumn.VisibleIndex = 1;
		this.m_MessageTypeColumn.Width = 90;
		this.m_MessageSourceColumn.Caption = "Method";
		this.m_MessageSourceColumn.FieldName = "MessageSource";
		this.m_MessageSourceColumn.Name = "m_MessageSourceColumn";
		this.m_MessageSourceColumn.OptionsColumn.AllowEdit = false;
		this.m_MessageSourceColumn.OptionsColumn.AllowFocus = false;
		this.m_MessageSourceColumn.Visible = true;
		this.m_MessageSourceColumn.VisibleIndex = 2;
		this.m_MessageSourceColumn.Width = 0xc0;
		this.m_MessageColumn.Caption = "Message";
		this.m_MessageColumn.FieldName = "Description";
		this.m_MessageColumn.Name = "m_MessageColumn";
		this.m_MessageColumn.OptionsColumn.AllowEdit = false;
		this.m_MessageColumn.OptionsColumn.AllowFocus = false;
		this.m_MessageColumn.Visible = true;
		this.m_MessageColumn.VisibleIndex = 3;
		this.m_MessageColumn.Width = 0x21d;
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.Controls.Add(this.m_MessagesGrid);
		base.Name = "MessageView";
		base.Size = new Size(940, 335);
		((ISupportInitialize)this.m_MessagesGrid).EndInit();
		((ISupportInitialize)this.m_MessagesGridView).EndInit();
		base.ResumeLayout(false);
	}

	private AnalysisMessageTarget m_MessageList;

	private Image m_InfoIcon;

	private Image m_WarningIcon;

	private Image m_ErrorIcon;

	private IContainer components;

	private GridControl m_MessagesGrid;

	private GridView m_MessagesGridView;

	private GridColumn m_MessageTypeColumn;

	private GridColumn m_MessageSourceColumn;

	private GridColumn m_MessageColumn;

	private GridColumn m_TimeColumn;
}
