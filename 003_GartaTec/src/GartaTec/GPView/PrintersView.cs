using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using System.Threading;
using MIREVO;
using GartaTec.GPViewController;
using GartaTec.GPViewData;
using GartaTec.GPData;
using GartaTec.Properties;

namespace GartaTec.GPView
{
    // PrintersView is used to Display Default Printer, List of printers on Windows Machine,
    // and for new printers discovered in Windows, default cost.
    public class PrintersView : SettingsView
    {
        // Printer Table column header width
        private const int PRINTERGRIDWIDTH = 541;
        // Printer Table row height
        private const int ROWHEIGHT_FOR_PRINTERTABLE = 25;
        // Number of rows is visible at any point of time
        private const int NUMBER_OF_ROWS_TOBEDISPLAYED = 5;
        // determines the width of extended list
        private float m_FilePrinterRectWidth = (int)ViewController.ScaleX(180f);
        #region member_variable

        /// <summary>
        /// default printer label
        /// </summary>
        private Label m_lblDefaultPrinter;
        /// <summary>
        /// printer list label
        /// </summary>
        private Label m_lblPrinters;
        /// <summary>
        /// data grid view to list printer
        /// </summary>
        private DataGridView m_dgPrinters;
        /// <summary>
        /// default for new printer lable
        /// </summary>
        private Label m_lblDefaultNewPrinters;
        /// <summary>
        /// panel for deafult for new printer value
        /// </summary>
        private Panel m_panelDefaultForNewPrinters;
        /// <summary>
        /// label for color cost header
        /// </summary>
        private Label m_lblColorCost;
        /// <summary>
        /// label for black and white cost header
        /// </summary>
        private Label m_lblBWCost;
        /// <summary>
        /// label for cost per sheet header
        /// </summary>
        private Label m_lblSheetCost;
        /// <summary>
        /// textbox for default color cost
        /// </summary>
        private TextBox m_tbDefaultColorCost;
        /// <summary>
        /// textbox for default black and white cost
        /// </summary>
        private TextBox m_tbDefaultBWCost;
        /// <summary>
        /// textbox for sheet cost 
        /// </summary>
        private TextBox m_tbDefaultSheetCost;
        /// <summary>
        /// custom combo box
        /// </summary>
        private MetroComboBox m_cbDefaultPrinter;
        /// <summary>
        /// tooltip for default printer combo box
        /// </summary>
        private ToolTip m_DefPrinterToolTip;
        /// <summary>
        /// tooltip for long name hovered items in default printer combo box
        /// </summary>
        private ToolTip m_DefPrinterToolTipForHoveredItem;
        /// <summary>
        /// Label for displaying Page cost text
        /// </summary>
        private Label m_lblPageCost;
        /// <summary>
        /// Rectangle area to add border around the printers table
        /// </summary>
        private Panel m_panelBorderPrintersTable;
        /// <summary>
        /// Binding Source for the printer grid
        /// </summary>
        private BindingSource m_BindingSourceDGVPrinters = new BindingSource();
        /// <summary>
        /// Binding source for target printer combo-box
        /// </summary>
        private BindingSource m_BindingSourceForTargetPrinter = new BindingSource();
        /// <summary>
        /// Printer grid list, to maintain sorting done on the printer table
        /// </summary>
        private List<PrinterInfoExt> m_PrintersGridList = new List<PrinterInfoExt>();
        /// <summary>
        /// it is used to store the selected row index
        /// </summary>
        private int iRowIndex = -1;
        // is Settings view initialized
        private bool m_bIsInitialized;
        // dataview reference
        private PrintersViewData m_PrinterViewData;
        // used to avoid setting Dirty flag while updating for new printers
        private bool m_bUpdatingUIData;
        // CultureDecimalSeperator
        private string m_strCultureDecimalSeparator;
        // Stores the image for BW printer
        private Image m_ImgBW;
        // Stores Image for FilePrinter
        private Image m_ImgFilePrinter;
        // Font for Combo-box (extended list view)
        Font m_smallFont = new Font("Segoe UI Semibold", 9.0f, FontStyle.Regular);
        // container for components
        private System.ComponentModel.IContainer components;
        
        #endregion

        #region Definition regarding alignment of columns

        /// <summary>
        /// This function is used to set the alignment of the columns in printer datagridview etc.
        /// Column header text align to left, column cell text align to right
        /// </summary>
        /// <returns></returns>
        private GPResult ColumnAlignment()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // These widths add up to 140+77+79+79+53+53+60 = 541, equal to PRINTERGRIDWIDTH. A
                // change here needs the same change there, or a horizontal gap or overflow
                // appears.
                m_dgPrinters.Columns[0].Width = (int)ViewController.ScaleX(140.0f);
                m_dgPrinters.Columns[1].Width = (int)ViewController.ScaleX(77.0f);
                m_dgPrinters.Columns[2].Width = (int)ViewController.ScaleX(79.0f);
                m_dgPrinters.Columns[3].Width = (int)ViewController.ScaleX(79.0f);
                m_dgPrinters.Columns[4].Width = (int)ViewController.ScaleX(53.0f);
                m_dgPrinters.Columns[5].Width = (int)ViewController.ScaleX(53.0f);
                m_dgPrinters.Columns[6].Width = (int)ViewController.ScaleX(60.0f);
                m_dgPrinters.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                m_dgPrinters.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                m_dgPrinters.Columns[2].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                m_dgPrinters.Columns[3].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                // Cost cells show between 2 and 5 decimals. 0.5 displays as "0.50" and 0.12345 as
                // "0.12345". The five-decimal limit matches the currency pattern in
                // ValidateCurrency.
                m_dgPrinters.Columns[1].DefaultCellStyle.Format = "###0.00###";
                m_dgPrinters.Columns[2].DefaultCellStyle.Format = "###0.00###";
                m_dgPrinters.Columns[3].DefaultCellStyle.Format = "###0.00###";
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "BindData(...) :- " + exc.ToString();
            }

            return gpResult;
        }

        #endregion  //Definition regarding alignment of columns

        #region Event Handlers for datagridview

        /// <summary>
        /// This function is the event handler for cellvaluechanged events of printer datagridview
        /// </summary>
        /// <param name="sender">who triggered the event</param>
        /// <param name="e">Event parameter</param>
        private void OndgPrinters_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // block get invoked during updation of UI controls..
                if (true == m_bUpdatingUIData)
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                    return;
                }
                bool bSortRequired = false;

                // A change to any of the three cost columns (sheet, colour, black-and-white) can
                // change the per-page cost shown in the combo box. The combo box is therefore
                // repainted and the view data list re-sorted at the end.
                if ((m_dgPrinters.CurrentCell.ColumnIndex == 1) || (m_dgPrinters.CurrentCell.ColumnIndex == 2) || (m_dgPrinters.CurrentCell.ColumnIndex == 3))
                {
                    bSortRequired = true;
                }
                else if((m_dgPrinters.CurrentCell.ColumnIndex == 6)
                        && (e.RowIndex == m_dgPrinters.CurrentCell.RowIndex))
                {
                    //if next Row is filePrinter disable printer row as well as
                    //if user unchecked the checkbox we undo the disable Effect
                    if (((bool)(m_dgPrinters.CurrentCell.FormattedValue)) == true)
                    {
                        m_dgPrinters.Rows[e.RowIndex].Cells[1].ReadOnly = true;
                        m_dgPrinters.Rows[e.RowIndex].Cells[2].ReadOnly = true;
                        m_dgPrinters.Rows[e.RowIndex].Cells[3].ReadOnly = true;
                        m_dgPrinters.Rows[e.RowIndex].Cells[4].ReadOnly = true;
                        m_dgPrinters.Rows[e.RowIndex].Cells[5].ReadOnly = true;
                        if (GPResult.FAILED(gpResult = ApplyDisableEffect(true, e.RowIndex)))
                        {
                        }
                    }
                    else
                    {
                        m_dgPrinters.Rows[e.RowIndex].Cells[1].ReadOnly = false;
                        m_dgPrinters.Rows[e.RowIndex].Cells[2].ReadOnly = false;
                        m_dgPrinters.Rows[e.RowIndex].Cells[3].ReadOnly = false;
                        m_dgPrinters.Rows[e.RowIndex].Cells[4].ReadOnly = false;
                        m_dgPrinters.Rows[e.RowIndex].Cells[5].ReadOnly = false;
                        GPResult.FAILED(gpResult = ApplyDisableEffect(false, e.RowIndex));
                    }
                    bSortRequired = true;
                }
                else if (m_dgPrinters.CurrentCell.ColumnIndex == 5)
                {
                    // Marks the duplex mask bit on the bound printer object. The column index of
                    // the current cell decides which bit, so column order must match
                    // BindingColumnsWithProperty.
                    m_PrintersGridList[e.RowIndex].SetDuplexMaskBit(true);                  
                }
                else if (m_dgPrinters.CurrentCell.ColumnIndex == 4)
                {
                    // Marks the colour mask bit, then repaints the combo box because the colour
                    // flag decides the BW icon and whether colour or BW ink cost is added to the
                    // sheet cost.
                    m_PrintersGridList[e.RowIndex].SetColorMaskBit(true);
                    m_cbDefaultPrinter.Invalidate();
                    // Only for rows that are not file printers: when the colour box is cleared,
                    // the colour cost cell is made read-only and greyed, since the cost of a
                    // non-colour printer uses the BW ink cost instead.
                    if ((((bool)m_dgPrinters.Rows[e.RowIndex].Cells[6].FormattedValue) == false)
                        && (((bool)m_dgPrinters.Rows[e.RowIndex].Cells[4].FormattedValue) == false))
                    {
                        m_dgPrinters.Rows[e.RowIndex].Cells[2].ReadOnly = true;
                        m_dgPrinters.Rows[e.RowIndex].Cells[2].Style.BackColor = Color.LightGray;
                        m_dgPrinters.Rows[e.RowIndex].Cells[2].Style.SelectionBackColor = Color.LightGray;
                        m_dgPrinters.Rows[e.RowIndex].Cells[2].Style.SelectionForeColor = SystemColors.WindowText;
                    }
                    else if (((bool)m_dgPrinters.Rows[e.RowIndex].Cells[6].FormattedValue) == false)
                    {
                        m_dgPrinters.Rows[e.RowIndex].Cells[2].ReadOnly = false;
                        m_dgPrinters.Rows[e.RowIndex].Cells[2].Style.BackColor = m_dgPrinters.Rows[e.RowIndex].Cells[0].Style.BackColor;
                        m_dgPrinters.Rows[e.RowIndex].Cells[2].Style.SelectionBackColor = m_dgPrinters.Rows[e.RowIndex].Cells[0].Style.SelectionBackColor;
                        m_dgPrinters.Rows[e.RowIndex].Cells[2].Style.SelectionForeColor = m_dgPrinters.Rows[e.RowIndex].Cells[0].Style.SelectionForeColor;
                    }
                    bSortRequired = true;
                }

                if (bSortRequired == true)
                {
                    m_cbDefaultPrinter.Invalidate();
                    // Re-sorting happens in the view data after the edit has been committed to the
                    // bound object, so the sort sees the new value.
                    m_PrinterViewData.SortPrintersList();
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OndgPrinters_CellValueChanged():- " + exc.ToString();
            }
        }

        #endregion // Event handlers for datagridview

        //Update columns of printer datagridview with their corresponding header and header text..
        /// <summary>
        /// This function is used to update columns of printer datagridview with their corresponding header and header text
        /// </summary>
        /// <returns></returns>
        private GPResult BindingColumnsWithProperty()
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_dgPrinters.Columns[0].HeaderText = GPStringResource.IDS_PRINTER_HEADERTEXT;
                m_dgPrinters.Columns[0].DataPropertyName = "FormattedPrinterName";
                m_dgPrinters.Columns[0].DisplayIndex = 0;
                m_dgPrinters.Columns[1].HeaderText = GPStringResource.IDS_SHEETCOST_HEADERTEXT;
                m_dgPrinters.Columns[1].DataPropertyName = "SheetCost";
                m_dgPrinters.Columns[1].DisplayIndex = 1;
                m_dgPrinters.Columns[2].HeaderText = GPStringResource.IDS_LABEL_COLORSIDECOST_HEADER_TEXT;
                m_dgPrinters.Columns[2].DataPropertyName = "ColorInkCost";
                m_dgPrinters.Columns[2].DisplayIndex = 2;
                m_dgPrinters.Columns[3].HeaderText = GPStringResource.IDS_BWCOST_HEADER_TEXT;
                m_dgPrinters.Columns[3].DataPropertyName = "BWInkCost";
                m_dgPrinters.Columns[3].DisplayIndex = 3;
                m_dgPrinters.Columns[0].ReadOnly = true;
                m_dgPrinters.Columns[4].DefaultCellStyle.BackColor = m_dgPrinters.Columns[0].DefaultCellStyle.BackColor;
                m_dgPrinters.Columns[4].HeaderText = GPStringResource.IDS_COLOR_HEADER_TEXT;
                m_dgPrinters.Columns[4].DataPropertyName = "ColorCapable";
                m_dgPrinters.Columns[4].DisplayIndex = 4;
                m_dgPrinters.Columns[5].HeaderText = GPStringResource.IDS_DUPLEX_HEADERTEXT;
                m_dgPrinters.Columns[5].DataPropertyName = "DuplexCapable";
                m_dgPrinters.Columns[5].DisplayIndex = 5;
                m_dgPrinters.Columns[6].HeaderText = GPStringResource.IDS_FILEPRINTER_HEADERTEXT;
                m_dgPrinters.Columns[6].DataPropertyName = "FilePrinter";
                m_dgPrinters.Columns[6].DisplayIndex = 6;
                m_dgPrinters.Columns[7].HeaderText = GPStringResource.IDS_PRINTER_HEADERTEXT;
                m_dgPrinters.Columns[7].DataPropertyName = "PrinterName";
                m_dgPrinters.Columns[7].DisplayIndex = 7;
                // Column 7 carries the raw PrinterName hidden behind the formatted display name in
                // column 0.
                m_dgPrinters.Columns[7].Visible = false;
                m_dgPrinters.AutoGenerateColumns = false;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "BindData(...) :- " + exc.ToString();
            }

            return gpResult;
        }
        

        #region printerGridPainting

        // This function is to set custom height for printer datagridview row
        private void dgPrinters_CellPainting(object sender
                                            , DataGridViewCellPaintingEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (-1 != e.RowIndex)
                {
                    // RowTemplate.Height is the unscaled 25, so each painted row is forced to the
                    // DPI-scaled height. At 150% scaling, rows become 37 pixels.
                    m_dgPrinters.Rows[e.RowIndex].Height = (int)ViewController.ScaleY(ROWHEIGHT_FOR_PRINTERTABLE);
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "dgPrinters_CellPainting(...) :- " + exc.ToString();
            }
        }

        /// <summary>
        /// This Function is used to disable the datagridview cells of the printers listed in 
        /// printers grid view which are file printers
        /// </summary>
        /// <param name="sender">control from which this event is triggered</param>
        /// <param name="e">event parameter</param>
        private void OndgPrinters_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            try
            {
                // The loop index is used as both list index and grid row index. This relies on the
                // grid being bound to m_PrintersGridList in the same order. It runs after every
                // binding reset, because resetting rebuilds rows and drops per-cell ReadOnly and
                // Style settings.
                for (int counter = 0; counter < m_PrintersGridList.Count;counter++)
                {
                    if (m_PrintersGridList[counter].FilePrinter == true)
                    {
                        m_dgPrinters.Rows[counter].Cells[1].ReadOnly = true;
                        m_dgPrinters.Rows[counter].Cells[2].ReadOnly = true;
                        m_dgPrinters.Rows[counter].Cells[3].ReadOnly = true;
                        m_dgPrinters.Rows[counter].Cells[4].ReadOnly = true;
                        m_dgPrinters.Rows[counter].Cells[5].ReadOnly = true;
                        ApplyDisableEffect(true, counter);
                    }
                    else
                    {
                        m_dgPrinters.Rows[counter].Cells[1].ReadOnly = false;
                        m_dgPrinters.Rows[counter].Cells[2].ReadOnly = false;
                        m_dgPrinters.Rows[counter].Cells[3].ReadOnly = false;
                        m_dgPrinters.Rows[counter].Cells[4].ReadOnly = false;
                        m_dgPrinters.Rows[counter].Cells[5].ReadOnly = false;
                        ApplyDisableEffect(false, counter);
                    }
                }
            }
            catch (Exception exc)
            {
                GPResult.LogException("OndgPrinters_DataBindingComplete(...) " + exc.ToString());
            }            
        }

        /// <summary>
        /// This Function is used to disable the datagridview cells of the printers listed in 
        /// printers grid view which are file printers
        /// </summary>
        /// <param name="bDisable">if false allow to edit datagridview otherwise disable all the cells</param>
        /// <param name="RowIndex">it is the index of the datagridview each index represents a row</param>
        /// <returns></returns>
        public GPResult ApplyDisableEffect(bool bDisable ,int RowIndex)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (bDisable == true)
                {                   
                    // LightGray is used for both the normal and the selection background, so a
                    // locked cell looks the same whether or not its row is selected.
                    m_dgPrinters.Rows[RowIndex].Cells[1].Style.BackColor = Color.LightGray;
                    m_dgPrinters.Rows[RowIndex].Cells[1].Style.SelectionBackColor = Color.LightGray;
                    m_dgPrinters.Rows[RowIndex].Cells[1].Style.SelectionForeColor = SystemColors.WindowText;
                    m_dgPrinters.Rows[RowIndex].Cells[2].Style.BackColor = Color.LightGray;
                    m_dgPrinters.Rows[RowIndex].Cells[2].Style.SelectionBackColor = Color.LightGray;
                    m_dgPrinters.Rows[RowIndex].Cells[2].Style.SelectionForeColor = SystemColors.WindowText;
                    m_dgPrinters.Rows[RowIndex].Cells[3].Style.BackColor = Color.LightGray;
                    m_dgPrinters.Rows[RowIndex].Cells[3].Style.SelectionBackColor = Color.LightGray;
                    m_dgPrinters.Rows[RowIndex].Cells[3].Style.SelectionForeColor = SystemColors.WindowText;
                    m_dgPrinters.Rows[RowIndex].Cells[4].Style.BackColor = Color.LightGray;
                    m_dgPrinters.Rows[RowIndex].Cells[4].Style.SelectionBackColor = Color.LightGray;
                    m_dgPrinters.Rows[RowIndex].Cells[4].Style.SelectionForeColor = SystemColors.WindowText;
                    m_dgPrinters.Rows[RowIndex].Cells[5].Style.BackColor = Color.LightGray;
                    m_dgPrinters.Rows[RowIndex].Cells[5].Style.SelectionBackColor = Color.LightGray;
                    m_dgPrinters.Rows[RowIndex].Cells[5].Style.SelectionForeColor = SystemColors.WindowText;
                }
                else
                {                    
                    // "Enabled" cells copy the style colours of cell 0 (the read-only name cell),
                    // so unlocked cells look like the rest of the row. When cell 0 has no explicit
                    // style these are empty colours, and the grid defaults then apply.
                    m_dgPrinters.Rows[RowIndex].Cells[1].Style.BackColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.BackColor;
                    m_dgPrinters.Rows[RowIndex].Cells[1].Style.SelectionBackColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.SelectionBackColor;
                    m_dgPrinters.Rows[RowIndex].Cells[1].Style.SelectionForeColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.SelectionForeColor;
                    // Even in the enabled state the colour cost cell stays read-only and grey for
                    // a printer whose colour box is unchecked.
                    if (((bool)m_dgPrinters.Rows[RowIndex].Cells[4].FormattedValue) == false)
                    {
                        m_dgPrinters.Rows[RowIndex].Cells[2].ReadOnly = true;
                        m_dgPrinters.Rows[RowIndex].Cells[2].Style.BackColor = Color.LightGray;
                        m_dgPrinters.Rows[RowIndex].Cells[2].Style.SelectionBackColor = Color.LightGray;
                        m_dgPrinters.Rows[RowIndex].Cells[2].Style.SelectionForeColor = SystemColors.WindowText;
                    }
                    else
                    {
                        m_dgPrinters.Rows[RowIndex].Cells[2].ReadOnly = false;
                        m_dgPrinters.Rows[RowIndex].Cells[2].Style.BackColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.BackColor;
                        m_dgPrinters.Rows[RowIndex].Cells[2].Style.SelectionBackColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.SelectionBackColor;
                        m_dgPrinters.Rows[RowIndex].Cells[2].Style.SelectionForeColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.SelectionForeColor;
                    }

                    m_dgPrinters.Rows[RowIndex].Cells[3].Style.BackColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.BackColor;
                    m_dgPrinters.Rows[RowIndex].Cells[3].Style.SelectionBackColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.SelectionBackColor;
                    m_dgPrinters.Rows[RowIndex].Cells[3].Style.SelectionForeColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.SelectionForeColor;
                    m_dgPrinters.Rows[RowIndex].Cells[4].Style.BackColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.BackColor;
                    m_dgPrinters.Rows[RowIndex].Cells[4].Style.SelectionBackColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.SelectionBackColor;
                    m_dgPrinters.Rows[RowIndex].Cells[4].Style.SelectionForeColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.SelectionForeColor;
                    m_dgPrinters.Rows[RowIndex].Cells[5].Style.BackColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.BackColor;
                    m_dgPrinters.Rows[RowIndex].Cells[5].Style.SelectionBackColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.SelectionBackColor;
                    m_dgPrinters.Rows[RowIndex].Cells[5].Style.SelectionForeColor = m_dgPrinters.Rows[RowIndex].Cells[0].Style.SelectionForeColor;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch(Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetCellStyle(..)failed:- " + exc.ToString();
            }
            return gpResult;
        }
        
        /// <summary>
        /// Event handler for key down events of dataGridView while in edit mode
        /// </summary>
        /// <param name="sender">Source of the event </param>
        /// <param name="e">Event Parameters</param>
        private void OndgPrinters_KeyDown(object sender , KeyEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                DataGridView dgvwMyView = sender as DataGridView;
                int iColumnIndex = dgvwMyView.CurrentCell.ColumnIndex;
                int iRowIndexInternal = dgvwMyView.CurrentCell.RowIndex;
                // Only a real row (index 0 or above) has a display rectangle. A header cell yields
                // -1 and is skipped.
                if ((-1 != iRowIndexInternal) && (-1 < iRowIndexInternal))
                {
                    Rectangle recCell = m_dgPrinters.GetColumnDisplayRectangle(iColumnIndex, true);
                    Rectangle recRow = m_dgPrinters.GetRowDisplayRectangle(iRowIndexInternal, true);

                    // The invalidated area is the current cell grown by 2 pixels on each side, so
                    // any custom border drawn just outside the cell is also repainted.
                    recCell.X = recCell.X - 2;
                    recCell.Y = recRow.Y - 2;
                    recCell.Height = (m_dgPrinters.Rows[iRowIndexInternal].Cells[iColumnIndex].Size.Height + 4);
                    recCell.Width = (m_dgPrinters.Rows[iRowIndexInternal].Cells[iColumnIndex].Size.Width + 4);
                    m_dgPrinters.Invalidate(recCell, true);
                    iRowIndex = -1;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = " m_dgPrinters_KeyDown():- " + exc.ToString();
            }
        }

        #endregion //printerGridPainting

        #region Default Printer Combobox Interactions

        /// <summary>
        /// This function is event handler for drawitem event of printer default combobox
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event Parameter</param>
        private void OncbDefaultPrinter_DrawItem(object sender, DrawItemEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                Form activeForm = Form.ActiveForm;
                // When the application has no active form, only the edit portion of the combo box
                // is drawn and drop-down items are skipped.
                if ((activeForm == null) && ((e.State & DrawItemState.ComboBoxEdit) == 0))
                {
                    return;
                }
                if (0 <= e.Index)
                {
                    // The item index is used against m_PrinterViewData.PrinterList, the list the
                    // combo box is bound to. The two must stay the same list in the same order.
                    PrinterInfoExt printer = m_PrinterViewData.PrinterList[e.Index];
                    string strPrinterName = printer.PrinterName;
                    ConfigApp.FormatPrinterName(ref strPrinterName);
                    SizeF drawFont = e.Graphics.MeasureString(strPrinterName,
                                                                                m_smallFont);
                    Brush brush = new SolidBrush(Color.FromArgb(255, 240, 240, 240));
                    // File printers get a slightly darker background (229) than normal printers
                    // (240), which groups them visually.
                    if (true == printer.FilePrinter)
                    {
                        brush = new SolidBrush(Color.FromArgb(255, 229, 229, 229));
                    }
                    e.Graphics.FillRectangle(brush, e.Bounds);
                    Brush imageBrush = new SolidBrush(Color.FromArgb(255, 229, 229, 229));
                    // The 25-pixel (scaled) strip on the left is reserved for the BW or
                    // file-printer icon. The text starts after it at 28 pixels.
                    Rectangle imageRect = new Rectangle(e.Bounds.Left,
                                                        e.Bounds.Top,
                                                        (int)ViewController.ScaleX(25.0f),
                                                        e.Bounds.Height);
                    e.Graphics.FillRectangle(imageBrush, imageRect);

                    //Draw Line separator for printers and file printer
                    Pen penWhite = new Pen(Color.White);
                    Pen penGray = new Pen(Color.FromArgb(210, 209, 209));
                    Point ptStart = new Point(imageRect.Right+1,imageRect.Top);
                    Point ptEnd = new Point(imageRect.Right+1, imageRect.Bottom);
                    // A white line beside a grey line 1 pixel to the left makes a two-tone divider
                    // between the icon strip and the text.
                    e.Graphics.DrawLine(penWhite, ptStart, ptEnd);
                    ptStart.X -= 1;
                    ptEnd.X -= 1;
                    e.Graphics.DrawLine(penGray, ptStart, ptEnd);

                    Color TextColor = Color.Black;
                    m_DefPrinterToolTip.ShowAlways = true;

                    // Check for highlighted printer
                    if ((e.State & DrawItemState.Selected) != 0)
                    {
                        TextColor = Color.White;
                        SolidBrush backBrush = new SolidBrush(Color.FromArgb(52, 160, 243));
                        // The selection fill is inset by 1 pixel, so the item's background colour
                        // stays visible as a thin frame.
                        Rectangle selectRect = new Rectangle(e.Bounds.Left + 1, e.Bounds.Top + 1, e.Bounds.Width - 2, e.Bounds.Height - 2);
                        e.Graphics.FillRectangle(backBrush, selectRect);
                    }
                    // The closed combo box (edit portion) is drawn after the selection test. Its
                    // gradient and black text replace the selection colours even when the item is
                    // selected.
                    if ((e.State & DrawItemState.ComboBoxEdit) != 0)
                    {   // For printer selected in combo box
                        TextColor = Color.Black;
                        LinearGradientBrush backBrush = new LinearGradientBrush(e.Bounds,
                            Color.FromArgb(240, 240, 240), Color.FromArgb(209, 209, 209), LinearGradientMode.Vertical);
                        e.Graphics.FillRectangle(backBrush, e.Bounds);
                    }
                    // The BW icon is shown only for printers that are neither colour capable nor
                    // file printers. File printers show their own icon instead.
                    if (false == printer.bColorCapability && (false == printer.FilePrinter))
                    {
                        e.Graphics.DrawImage(m_ImgBW, e.Bounds.Left + (int)ViewController.ScaleX(6.0f),
                            e.Bounds.Top + ((e.Bounds.Height - drawFont.Height) / 2), (int)ViewController.ScaleX(15.0f),
                            (int)ViewController.ScaleY(16.0f));
                    }
                    if (true == printer.FilePrinter)
                    {
                        e.Graphics.DrawImage(m_ImgFilePrinter, e.Bounds.Left + (int)ViewController.ScaleX(6.0f),
                            e.Bounds.Top + ((e.Bounds.Height - drawFont.Height) / 2), (int)ViewController.ScaleX(15.0f),
                            (int)ViewController.ScaleY(16.0f));
                    }
                    RectangleF rect = new RectangleF(e.Bounds.Left + ViewController.ScaleX(28.0f),
                        (e.Bounds.Top + ((e.Bounds.Height - drawFont.Height) / 2)), 
                        ViewController.ScaleX(180.0f), drawFont.Height);
                    if (printer.FilePrinter == true)
                    {
                        // File-printer names may use the full width, because no cost is drawn for
                        // them. The width is kept so the hover handler can decide whether the name
                        // is truncated.
                        m_FilePrinterRectWidth = (e.Bounds.Width - ViewController.ScaleX(28));
                        rect = new RectangleF(e.Bounds.Left + ViewController.ScaleX(28.0f),
                       (e.Bounds.Top + ((e.Bounds.Height - drawFont.Height) / 2)),
                       m_FilePrinterRectWidth, drawFont.Height);
                        // A separator is drawn above a file printer whose previous item is not a
                        // file printer, marking where the file printers begin. The first item
                        // never gets one.
                        if (e.Index != 0)
                        {
                            PrinterInfoExt printerPrev = m_PrinterViewData.PrinterList[e.Index -1];
                            if (printerPrev.FilePrinter == false)
                            {
                                Point ptStartUpdated = new Point(imageRect.Right+1, imageRect.Top - 1);
                                Point ptEndUpdated = new Point(e.Bounds.Right - 1, imageRect.Top - 1);
                                e.Graphics.DrawLine(penGray, ptStartUpdated, ptEndUpdated);
                                ptStartUpdated.Y += 1;
                                ptStartUpdated.X += 1;
                                ptEndUpdated.Y += 1;
                                e.Graphics.DrawLine(penWhite, ptStartUpdated, ptEndUpdated);
                            }
                        }
                    }
                    StringFormat strFormat = new StringFormat();
                    strFormat.Trimming = StringTrimming.EllipsisCharacter;
                    e.Graphics.DrawString(strPrinterName, m_smallFont,
                                                new SolidBrush(TextColor), rect, strFormat);

                    strFormat.Alignment = StringAlignment.Center;
                    strFormat.LineAlignment = StringAlignment.Center;
                    double dCost = 0.0;

                    // The per-page cost is the sheet cost plus the colour ink cost for a colour
                    // printer, or the BW ink cost otherwise. For example, sheet 0.02 and colour
                    // 0.05 give 0.07, shown as "0.07". File printers stay at 0 and their cost is
                    // not drawn.
                    if (!printer.bFilePrinter)
                    {
                        if (printer.ColorCapable)
                        {
                            dCost = printer.dColorInkCost + printer.dSheetCost;
                        }
                        else
                        {
                            dCost = printer.dBWInkCost + printer.dSheetCost;
                        }
                    }
                    // Two decimals in the current culture here, while the grid shows up to five. A
                    // cost of 0.12345 appears as "0.12" in the list.
                    string strPrice = dCost.ToString("###0.00", CultureInfo.CurrentCulture);
                    RectangleF rectCost;
                    if (!printer.FilePrinter)
                    {
                        // The cost column starts 210 scaled pixels into the item. That is past the
                        // 28 + 180 pixel name area, so a long normal printer name is cut with an
                        // ellipsis before it reaches the cost.
                        rectCost = new RectangleF(e.Bounds.Left + ViewController.ScaleX(210.0f), e.Bounds.Top,
                                e.Bounds.Width - (e.Bounds.Left + ViewController.ScaleX(210.0f)), e.Bounds.Height);
                        e.Graphics.DrawString(strPrice, m_smallFont,
                                                    new SolidBrush(TextColor), rectCost, strFormat);
                    }
                    // Once the list is closed, any tooltip left from hovering an item is removed.
                    if (m_cbDefaultPrinter.DroppedDown == false)
                    {
                        m_DefPrinterToolTipForHoveredItem.Hide(this);
                        m_DefPrinterToolTipForHoveredItem.RemoveAll();
                    }
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OncbDefaultPrinter_DrawItem():- " + exc.ToString();
            }
        }
        
        /// <summary>
        /// Event handler for Hover event of default printer combobox. 
        /// On each hover event this function is called and then this 
        /// function will show or hide the tool tip depending on whether 
        /// the printer name is too long or not its done so that the user 
        /// get to know the complete name of a particular printer using tool tip
        /// </summary>
        /// <param name="sender">Source of the event </param>
        /// <param name="e">Event Parameters</param>
        private void OncbDefaultPrinterItem_Hover(object sender, HoverEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                Graphics g = this.CreateGraphics();
                
                PrinterInfoExt printer = m_PrinterViewData.PrinterList[e.HoveredIndex];

                string strPrinterName = m_PrinterViewData.PrinterList[e.HoveredIndex].PrinterName;
                ConfigApp.FormatPrinterName(ref strPrinterName);
                float iWidth = g.MeasureString(strPrinterName, m_smallFont).Width;
                Point ptBottomRight;
                // 180 scaled pixels is the name width available to a normal printer in DrawItem. A
                // tooltip with the full name appears only when the name is at least that wide and
                // therefore drawn with an ellipsis.
                if ((iWidth >= ViewController.ScaleX(180.0f)) && (false == printer.FilePrinter))
                {
                    // The tooltip is placed one cursor size up and to the left of the pointer, so
                    // it does not sit under the cursor.
                    ptBottomRight = this.PointToClient(new Point(Cursor.Position.X - Cursor.Size.Width,
                                                       Cursor.Position.Y - Cursor.Size.Height));
                    m_DefPrinterToolTipForHoveredItem.Show(strPrinterName, m_cbDefaultPrinter, ptBottomRight);
                }
                else if ((iWidth >= m_FilePrinterRectWidth) && (true == printer.FilePrinter))
                {
                    ptBottomRight = this.PointToClient(new Point(Cursor.Position.X - Cursor.Size.Width,
                                                       Cursor.Position.Y - Cursor.Size.Height));
                    m_DefPrinterToolTipForHoveredItem.Show(strPrinterName, m_cbDefaultPrinter, ptBottomRight);
                }
                else
                {
                    m_DefPrinterToolTipForHoveredItem.Hide(m_cbDefaultPrinter);
                    m_DefPrinterToolTipForHoveredItem.RemoveAll();
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OncbDefaultPrinterItem_Hover():- " + exc.ToString();
            }
        }

        #endregion //Default Printer Combobox Interactions

        #region GartaTec

        /// <summary>
        /// This function is used to initialize all the components of GPConfig 
        /// </summary>
        private void InitializeComponent()
        {
            // using definitions
            Font fontSmall = new Font("Segoe UI", 9.0f, FontStyle.Regular);
            Font fontHeader = new Font("Segoe UI", 12.0f, FontStyle.Regular);
            DataGridViewCellStyle datagridviewCellStyle1 = new DataGridViewCellStyle();

            // components instantiations
            this.m_lblDefaultNewPrinters = new Label();
            this.m_dgPrinters = new DataGridView();
            this.m_lblPrinters = new Label();
            this.m_cbDefaultPrinter = new MetroComboBox();
            this.m_DefPrinterToolTip = new ToolTip();
            this.m_DefPrinterToolTipForHoveredItem = new ToolTip();
            this.m_lblDefaultPrinter = new Label();
            this.m_panelDefaultForNewPrinters = new Panel();
            this.m_tbDefaultColorCost = new System.Windows.Forms.TextBox();
            this.m_tbDefaultBWCost = new System.Windows.Forms.TextBox();
            this.m_tbDefaultSheetCost = new System.Windows.Forms.TextBox();
            this.m_lblColorCost = new System.Windows.Forms.Label();
            this.m_lblBWCost = new System.Windows.Forms.Label();
            this.m_lblSheetCost = new System.Windows.Forms.Label();
            this.m_lblPageCost = new System.Windows.Forms.Label();
            this.m_panelBorderPrintersTable = new System.Windows.Forms.Panel();
            // initialization
            ((System.ComponentModel.ISupportInitialize)(this.m_dgPrinters)).BeginInit();
            this.m_panelDefaultForNewPrinters.SuspendLayout();
            this.SuspendLayout();
            // m_lblDefaultNewPrinters
            this.m_lblDefaultNewPrinters.Font = fontHeader;
            this.m_lblDefaultNewPrinters.Location = new System.Drawing.Point(26, 317);
            this.m_lblDefaultNewPrinters.Name = "m_lblDefaultNewPrinters";
            this.m_lblDefaultNewPrinters.Size = new System.Drawing.Size(225, 21);
            this.m_lblDefaultNewPrinters.TabIndex = 4;
            // m_dgPrinters
            //  
            this.m_dgPrinters.AllowUserToAddRows = false;
            this.m_dgPrinters.AllowUserToDeleteRows = false;
            this.m_dgPrinters.AllowUserToResizeColumns = false;
            this.m_dgPrinters.AllowUserToResizeRows = false;
            this.m_dgPrinters.BackgroundColor = SystemColors.Window;
            this.m_dgPrinters.BorderStyle = BorderStyle.None;
            this.m_dgPrinters.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.m_dgPrinters.CellBorderStyle = DataGridViewCellBorderStyle.None;

            // 
            // datagridviewCellStyle1
            // 
            datagridviewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            datagridviewCellStyle1.BackColor = SystemColors.Control;
            datagridviewCellStyle1.Font = fontSmall;
            datagridviewCellStyle1.ForeColor = SystemColors.WindowText;
            datagridviewCellStyle1.SelectionBackColor = SystemColors.GradientActiveCaption;
            datagridviewCellStyle1.SelectionForeColor = Color.White;
            datagridviewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.m_dgPrinters.ColumnHeadersDefaultCellStyle = datagridviewCellStyle1;
            this.m_dgPrinters.ColumnHeadersHeight = (int)ViewController.ScaleY(50.0f);
            this.m_dgPrinters.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.m_dgPrinters.EnableHeadersVisualStyles = false;
            this.m_dgPrinters.Location = new System.Drawing.Point((int)ViewController.ScaleX(1.0f)
                                                                , (int)ViewController.ScaleY(1.0f));
            this.m_dgPrinters.MultiSelect = false;
            this.m_dgPrinters.Name = "m_dgPrinters";
            this.m_dgPrinters.RowHeadersVisible = false;
            this.m_dgPrinters.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.m_dgPrinters.RowTemplate.Height = ROWHEIGHT_FOR_PRINTERTABLE;
            this.m_dgPrinters.ScrollBars = ScrollBars.Vertical;
            this.m_dgPrinters.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
            this.m_dgPrinters.ShowEditingIcon = false;
            this.m_dgPrinters.Size = new System.Drawing.Size(240, 127);
            this.m_dgPrinters.TabIndex = 3;
            this.m_dgPrinters.CellPainting +=
                new DataGridViewCellPaintingEventHandler(this.dgPrinters_CellPainting);
            this.m_dgPrinters.CurrentCellDirtyStateChanged +=
                new EventHandler(this.m_dgPrinters_CurrentCellDirtyStateChanged);
            this.m_dgPrinters.DataError += new DataGridViewDataErrorEventHandler(OndgPrinters_DataError);
            this.m_dgPrinters.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(OndgPrinters_EditingControlShowing);
            this.m_dgPrinters.KeyDown += new KeyEventHandler(OndgPrinters_KeyDown);
            // m_lblPrinters
            this.m_lblPrinters.Font = fontHeader;
            this.m_lblPrinters.Location = new System.Drawing.Point(26, 87);
            this.m_lblPrinters.Name = "m_lblPrinters";
            this.m_lblPrinters.Size = new System.Drawing.Size(83, 21);
            this.m_lblPrinters.TabIndex = 2;
            // 
            // m_cbDefaultPrinter
            // 
            this.m_cbDefaultPrinter.DrawMode = DrawMode.OwnerDrawFixed;
            this.m_cbDefaultPrinter.IntegralHeight = false;
            this.m_cbDefaultPrinter.ItemHeight = 35;            
            this.m_cbDefaultPrinter.Location = new System.Drawing.Point(30, 27);            
          
            this.m_cbDefaultPrinter.Name = "m_cbDefaultPrinter";
            this.m_cbDefaultPrinter.Size = new System.Drawing.Size(297, 35);             
            this.m_cbDefaultPrinter.TabIndex = 1;
            this.m_cbDefaultPrinter.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OncbDefaultPrinter_DrawItem);
            this.m_cbDefaultPrinter.DropDownClosed += new System.EventHandler(this.OncbDefaultPrinter_DropDownClosed);
            this.m_cbDefaultPrinter.SelectedValueChanged += new System.EventHandler(this.OncbDefaultPrinter_SelectedValueChanged);
            this.m_cbDefaultPrinter.LostFocus += new System.EventHandler(this.OncbDefaultPrinter_LostFocus);
            this.m_cbDefaultPrinter.MouseLeave += new System.EventHandler(this.OncbDefaultPrinter_MouseLeave);
            this.m_cbDefaultPrinter.MouseHover += new System.EventHandler(this.OncbDefaultPrinter_MouseHover);
            // m_lblDefaultPrinter
            this.m_lblDefaultPrinter.Font = fontHeader;
            this.m_lblDefaultPrinter.Location = new System.Drawing.Point(26, 0);
            this.m_lblDefaultPrinter.Name = "m_lblDefaultPrinter";
            this.m_lblDefaultPrinter.Size = new System.Drawing.Size(125, 21);
            this.m_lblDefaultPrinter.TabIndex = 0;
            this.m_lblDefaultPrinter.AutoSize = true;
            //
            //panel1
            //
            this.m_panelDefaultForNewPrinters.Controls.Add(this.m_tbDefaultColorCost);
            this.m_panelDefaultForNewPrinters.Controls.Add(this.m_tbDefaultBWCost);
            this.m_panelDefaultForNewPrinters.Controls.Add(this.m_tbDefaultSheetCost);
            this.m_panelDefaultForNewPrinters.Controls.Add(this.m_lblColorCost);
            this.m_panelDefaultForNewPrinters.Controls.Add(this.m_lblBWCost);
            this.m_panelDefaultForNewPrinters.Controls.Add(this.m_lblSheetCost);
            this.m_panelDefaultForNewPrinters.Location = new System.Drawing.Point(26, 337);
            this.m_panelDefaultForNewPrinters.Name = "m_panelDefaultForNewPrinters";
            this.m_panelDefaultForNewPrinters.Size = new System.Drawing.Size(224, 131);
            this.m_panelDefaultForNewPrinters.TabIndex = 7;
            // 
            // m_tbDefaultColorCost
            // 
            this.m_tbDefaultColorCost.AutoSize = true;
            this.m_tbDefaultColorCost.Font = fontSmall;
            this.m_tbDefaultColorCost.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_tbDefaultColorCost.BorderStyle = BorderStyle.FixedSingle;
            this.m_tbDefaultColorCost.Location = new System.Drawing.Point(108, 72);
            this.m_tbDefaultColorCost.MaxLength = 10;
            this.m_tbDefaultColorCost.Name = "m_tbDefaultColorCost";
            this.m_tbDefaultColorCost.Size = new System.Drawing.Size(68, 20);
            this.m_tbDefaultColorCost.TabIndex = 6;
            this.m_tbDefaultColorCost.TextChanged += new System.EventHandler(this.OnDefaultColorCost_TextChanged);
            // 
            // m_tbDefaultBWCost
            // 
            this.m_tbDefaultBWCost.AutoSize = true;
            this.m_tbDefaultBWCost.Font = fontSmall;
            this.m_tbDefaultBWCost.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_tbDefaultBWCost.BorderStyle = BorderStyle.FixedSingle;
            this.m_tbDefaultBWCost.Location = new System.Drawing.Point(108, 42);
            this.m_tbDefaultBWCost.MaxLength = 10;
            this.m_tbDefaultBWCost.Name = "m_tbDefaultBWCost";
            this.m_tbDefaultBWCost.Size = new System.Drawing.Size(68, 20);
            this.m_tbDefaultBWCost.TabIndex = 5;
            this.m_tbDefaultBWCost.TextChanged += new System.EventHandler(this.OnDefaultBWCost_TextChanged);
            // 
            // m_tbDefaultSheetCost
            // 
            this.m_tbDefaultSheetCost.Font = fontSmall;
            this.m_tbDefaultSheetCost.AutoSize = true;
            this.m_tbDefaultSheetCost.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_tbDefaultSheetCost.BorderStyle = BorderStyle.FixedSingle;
            this.m_tbDefaultSheetCost.Location = new System.Drawing.Point(108, 12);
            this.m_tbDefaultSheetCost.MaxLength = 10;
            this.m_tbDefaultSheetCost.Name = "m_tbDefaultSheetCost";
            this.m_tbDefaultSheetCost.Size = new System.Drawing.Size(68, 20);
            this.m_tbDefaultSheetCost.TabIndex = 4;
            this.m_tbDefaultSheetCost.TextChanged += new System.EventHandler(this.OnDefaultSheetCost_TextChanged);
            // 
            // m_lblColorCost
            // 
            this.m_lblColorCost.Font = fontSmall;
            this.m_lblColorCost.AutoSize = true;
            this.m_lblColorCost.Location = new System.Drawing.Point(0, 75);
            this.m_lblColorCost.Name = "m_lblColorCost";
            this.m_lblColorCost.Size = new System.Drawing.Size(0, 13);
            this.m_lblColorCost.TabIndex = 2;                
            // 
            // m_lblBWCost
            // 
            this.m_lblBWCost.Font = fontSmall;
            this.m_lblBWCost.AutoSize = true;
            this.m_lblBWCost.Location = new System.Drawing.Point(0, 46);
            this.m_lblBWCost.Name = "m_lblBWCost";
            this.m_lblBWCost.Size = new System.Drawing.Size(0, 13);
            this.m_lblBWCost.TabIndex = 1;                
            //
            // m_lblSheetCost
            //
            this.m_lblSheetCost.Font = fontSmall;
            this.m_lblSheetCost.AutoSize = true;
            this.m_lblSheetCost.Location = new System.Drawing.Point(0, 14);
            this.m_lblSheetCost.Name = "m_lblSheetCost";
            this.m_lblSheetCost.Size = new System.Drawing.Size(0, 13);
            this.m_lblSheetCost.TabIndex = 0;                

            // m_lblPageCost
            // 
            this.m_lblPageCost.Font = fontSmall;
            this.m_lblPageCost.AutoSize = true;
            this.m_lblPageCost.Location = new System.Drawing.Point(250, 8);
            this.m_lblPageCost.Name = "m_lblPageCost";
            this.m_lblPageCost.Size = new System.Drawing.Size(0, 13);
            this.m_lblPageCost.TabIndex = 8;
            //
            // panel2
            //
            this.m_panelBorderPrintersTable.Font = fontSmall;
            this.m_panelBorderPrintersTable.BackColor = System.Drawing.Color.Silver;                    
            this.m_panelBorderPrintersTable.Location = new System.Drawing.Point(31, 114);
            this.m_panelBorderPrintersTable.Name = "panel1";
            this.m_panelBorderPrintersTable.Size = new System.Drawing.Size(240, 127);
            this.m_panelBorderPrintersTable.TabIndex = 9;
            this.m_panelBorderPrintersTable.Controls.Add(this.m_dgPrinters);
            //
            // CPrintersView
            //
            this.m_cbDefaultPrinter.SelectionChangeCommitted += new EventHandler(this.OncbDefaultPrinter_SelectionChangeCommitted);
            this.m_cbDefaultPrinter.MouseWheel += new MouseEventHandler(this.m_cbDefaultPrinter_MouseWheel);
            this.m_cbDefaultPrinter.Hover += new HoverEventHandler(this.OncbDefaultPrinterItem_Hover);
            this.m_lblDefaultPrinter.Text = GPStringResource.IDS_LABEL_TARGETPRINTERS_TEXT;
            this.m_lblPrinters.Text = GPStringResource.IDS_LABEL_PRINTERS_TEXT;
            this.m_lblDefaultNewPrinters.Text = GPStringResource.IDS_LABEL_DEFAULTFORNEWPRINTER_TEXT;
            this.m_lblColorCost.Text = GPStringResource.IDS_LABEL_COLORSIDECOST_HEADER_TEXT+":";
            this.m_lblBWCost.Text = GPStringResource.IDS_LABEL_BWSIDECOST_TEXT+":";
            this.m_lblSheetCost.Text = GPStringResource.IDS_SHEETCOST_HEADERTEXT+":";
            this.m_dgPrinters.CellValueChanged += new DataGridViewCellEventHandler(
                                                 this.OndgPrinters_CellValueChanged);
            this.m_tbDefaultBWCost.LostFocus += new EventHandler(OnDefaultForNewPrinterCost_LostFocus);
            this.m_tbDefaultColorCost.LostFocus += new EventHandler(OnDefaultForNewPrinterCost_LostFocus);
            this.m_tbDefaultSheetCost.LostFocus += new EventHandler(OnDefaultForNewPrinterCost_LostFocus);
            this.m_dgPrinters.KeyDown += new KeyEventHandler(OndgPrinters_KeyDown);
            this.m_dgPrinters.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(OndgPrinters_DataBindingComplete);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;            
            this.AutoSize = true;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.m_lblPageCost);
            this.Controls.Add(this.m_panelDefaultForNewPrinters);
            this.Controls.Add(this.m_lblDefaultNewPrinters);
            this.Controls.Add(this.m_lblPrinters);
            this.Controls.Add(this.m_cbDefaultPrinter);
            this.Controls.Add(this.m_lblDefaultPrinter);
            this.Controls.Add(this.m_panelBorderPrintersTable);
            this.ForeColor = SystemColors.WindowText;

            this.Location = new System.Drawing.Point(125, 101);            
            this.Visible = true;
            this.Name = "CPrintersView";
            this.Size = new System.Drawing.Size(650, 496);
            ((System.ComponentModel.ISupportInitialize)(this.m_dgPrinters)).EndInit();
            this.m_panelDefaultForNewPrinters.ResumeLayout(false);
            this.m_panelDefaultForNewPrinters.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion  //GartaTec

        #region IGPConfigView_Members

        #region CPrintersView_constuctor_methods

        /// <summary>
        /// Singleton instance of Printers view;
        /// </summary>
        private static PrintersView printersView;

        /// <summary>
        ///  to instantiate
        /// </summary>
        public static PrintersView GetInstance
        {
            get
            {
                // Created on first use. After ReleaseInstance the next access builds a new view
                // that has to be initialized again.
                if (printersView == null)
                {
                    printersView = new PrintersView();
                }
                return printersView;
            }
        }

        /// <summary>
        /// to flush all memery
        /// </summary>
        public static void ReleaseInstance()
        {
            // Only drops the static reference. Disposing the control is left to whoever owns it.
            printersView = null;
        }

        private PrintersView()
        {
            InitializeComponent();
        }

        #endregion // CPrintersView_constuctor_methods

        #region Custom ControlsInteractions

        // This Function is used to Handle the Mouse wheel event of the default combo-box
        private void m_cbDefaultPrinter_MouseWheel(object sender, MouseEventArgs e)
        {
            m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
            m_DefPrinterToolTip.RemoveAll();
        }

        /// <summary>
        /// this function is used to handle the event selection  of item used in color
        /// printer as default in non windows
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">event parameter</param>
        private void OncbDefaultPrinter_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                // The committed choice is stored as the printer's unique name, not as an index, so
                // it survives re-sorting of the list.
                PrinterInfoExt targetPrinter = (PrinterInfoExt)m_cbDefaultPrinter.SelectedValue;
                if (null != targetPrinter)
                {
                    m_PrinterViewData.PrinterData.strDefaultPUN = targetPrinter.strPUN;
                }
            }
            catch (Exception exc)
            {
                GPResult.LogException("OncbDefaultPrinter_SelectionChangeCommitted(...)" +
                                                                            exc.ToString());
            }
        }

        /// <summary>
        /// This Event is used to when printer datagridview is in edit mode to immediately commit the changes as we change its cell value.
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event Parameter</param>
        private void m_dgPrinters_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (sender is DataGridView)
                {
                    // The dirty flag is skipped while the view itself is filling the controls, so
                    // only user edits mark a printer for saving.
                    if (false == m_bUpdatingUIData)
                    {
                        // The grid row index is used directly as an index into m_PrintersGridList.
                        // This holds because the grid is bound to that list through
                        // m_BindingSourceDGVPrinters, so row order equals list order.
                        m_PrintersGridList[(sender as DataGridView).CurrentCell.RowIndex].bDirtyFlag = true;
                    }
                   
                    if (m_dgPrinters.CurrentCell is DataGridViewCheckBoxCell)
                    {
                        // Check-box edits are committed as soon as the cell becomes dirty. This
                        // makes CellValueChanged fire on the click itself instead of only when the
                        // user leaves the cell. The file-printer, colour and duplex reactions
                        // depend on that.
                        m_dgPrinters.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "m_dgPrinters_CurrentCellDirtyStateChanged():- " + exc.ToString();
            }
        }

        /// <summary>
        /// Event Dummy to track datagridview cell Editing events 
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event param</param>
        private void OndgPrinters_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                DataGridView dataPrinters = sender as DataGridView;
                if (e.Control is TextBox)
                {
                    TextBox textBox = (e.Control as TextBox);
                    if ((dataPrinters.CurrentCell.ColumnIndex == 1) ||
                        (dataPrinters.CurrentCell.ColumnIndex == 2) ||
                        (dataPrinters.CurrentCell.ColumnIndex == 3))
                    {
                        // Only the three cost columns get live currency filtering. Text cells in
                        // other columns are not checked.
                        textBox.TextChanged += new EventHandler(OntextBox_TextChanged);                        
                    }
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "dgPrinters_EditingControlShowing():- " + exc.ToString();
            }
        }

        /// <summary>
        /// This function is a dummy function which get invoked when its text is being edited used to check Refresh printer combo box list
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event Paramter</param>
        private void OntextBox_TextChanged(object sender, EventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Besides filtering input, each keystroke repaints the combo box so per-page costs
                // reflect the value being typed.
                GPResult.FAILED(ValidateCurrency(sender, e));
                m_cbDefaultPrinter.Invalidate();
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "textBox_TextChanged():- " + exc.ToString();
            }
        }

        /// <summary>
        /// This function is to avoid exception while data conversion is not possible to type cast in MIREVO Class
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event parameter</param>
        private void OndgPrinters_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // The event is handled so the grid's default error dialog does not appear. Only errors
            // on cells that still have a value are logged.
            if (null != m_dgPrinters[e.ColumnIndex, e.RowIndex].Value)
            {
                GPResult.LogException("OndgPrinters_DataError() :-\r\nRow Index = " + e.RowIndex +
                                                                            "\r\nCol Index = " + e.ColumnIndex +
                                                                            "\r\nContext:- " + e.Context.ToString() +
                                                                            "\r\nException:- " + e.Exception.ToString());
            }
        }

        /// <summary>
        /// This function is for dropdownclosed event of printerdefault combobox
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="e">Event Parameter</param>
        private void OncbDefaultPrinter_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
                m_DefPrinterToolTip.RemoveAll();
            }
            catch (Exception exc)
            {
                GPResult.LogException("OncbDefaultPrinter_DropDownClosed(...):- " + exc.ToString());
            }
        }
        /// <summary>
        /// This event handler function is used to manage the default printer tool tip
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event Parameters</param>
        private void OncbDefaultPrinter_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                    m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
                    m_DefPrinterToolTip.RemoveAll();
            }
            catch (Exception exc)
            {
                GPResult.LogException("OncbDefaultPrinter_MouseLeave(...) :- " + exc.ToString());
            }
        }
        private void OncbDefaultPrinter_LostFocus(object sender, EventArgs e)
        {
            try
            {
                m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
                m_DefPrinterToolTip.RemoveAll();
            }
            catch (Exception exc)
            {
                GPResult.LogException("OncbDefaultPrinter_LostFocus :- " + exc.ToString());
            }
        }
        private void OncbDefaultPrinter_MouseHover(object sender, EventArgs e)
        {
            try
            {
                // This tooltip is for the closed combo box only. Items in the open list are
                // handled by the Hover handler.
                if (!m_cbDefaultPrinter.DroppedDown)
                {
                    using (Graphics g = CreateGraphics())
                    {
                        string strPrinterName = (m_cbDefaultPrinter.SelectedItem as PrinterInfoExt).PrinterName;
                        ConfigApp.FormatPrinterName(ref strPrinterName);
                        float iWidth = g.MeasureString(strPrinterName, m_cbDefaultPrinter.Font).Width;
                        //check if pointer is a pointer is in the default printer combobox area or not
                        Point pt = this.PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));
                        // The closed box uses its own font and a 175-pixel threshold. The tooltip
                        // is shown only when the pointer is horizontally within the combo box.
                        if (iWidth > ViewController.ScaleX(175.0f) && 
                            m_cbDefaultPrinter.Bounds.Left <= pt.X &&
                            m_cbDefaultPrinter.Bounds.Right >= pt.X)
                        {
                            m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
                            m_DefPrinterToolTip.SetToolTip(m_cbDefaultPrinter, strPrinterName);
                            m_DefPrinterToolTip.Show(strPrinterName, m_cbDefaultPrinter);
                        }
                        else
                        {
                            m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
                            m_DefPrinterToolTip.RemoveAll();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                GPResult.LogException("OncbDefaultPrinter_MouseHover(...) :- " + exc.ToString());
            }
        }

        /// <summary>
        ///  this function is used for event handling of selected value changed for default printer
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event Parameter</param>
        private void OncbDefaultPrinter_SelectedValueChanged(object sender, EventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // set the dirty flag this will trigger to save the data..
                if (false == m_bUpdatingUIData)
                {
                    // Marks the default-printer setting for saving, unless the change came from
                    // the view filling or refreshing the box.
                    m_PrinterViewData.PrinterData.DefaultPrnDirtyFlag = true;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = exc.ToString();
            }
        }

        #endregion //Custom ControlsInteractions

        #region CPrintersView_implementor_members
        /// <summary>
        /// 1. This is the first function that will be called after the constructor.
        /// 2. The ViewController will pass a ViewData to the View using this function.
        /// 3. This ViewData should be of the concrete type used.
        /// </summary>
        /// <param name="ViewData"></param>
        /// <returns></returns>
        public override GPResult Init(ViewData ViewData, IEscape Escape)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Init runs its setup only once. Later calls return success without rebinding.
                if (m_bIsInitialized == true)
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(gpResult = base.Init(ViewData, Escape)))
                {
                    m_PrinterViewData = (PrintersViewData)ViewData;
                    // The decimal separator is read once here and used to build the currency
                    // pattern in ValidateCurrency. A culture change after Init is not picked up by
                    // the validation.
                    m_strCultureDecimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    // Both icons come from resources embedded in the executable. If a resource is
                    // missing, its image stays null and that icon cannot be drawn.
                    Assembly thisExe = Assembly.LoadFrom(Application.ExecutablePath);
                    System.IO.Stream sreamBW = thisExe.GetManifestResourceStream("GartaTec.Resource.Images.blackWhite_label.png");
                    // Load the BW printer image
                    if (null != sreamBW)
                    {
                        m_ImgBW = Image.FromStream(sreamBW);
                    }
                    sreamBW = thisExe.GetManifestResourceStream("GartaTec.Resource.Images.FilePrinter.png");
                    // Load the File printer image
                    if (null != sreamBW)
                    {
                        m_ImgFilePrinter = Image.FromStream(sreamBW);
                    }
                    if (!GPResult.FAILED(gpResult = BindData(m_PrinterViewData)))
                    {
                        // The view is marked initialized only after binding succeeds, so a failed
                        // bind is tried again by the next Init.
                        this.DoubleBuffered = true;
                        m_bIsInitialized = true;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + exc.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// This function is used to resize the printer data grid to accomodated required number of rows only which is set by NUMBER_OF_ROWS_TOBEDISPLAYED
        /// also it have the ability to resize according to DPI setting
        /// </summary>
        /// <returns></returns>
        private GPResult SetPrinterDataGridSize()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // modify the size of 
                m_dgPrinters.Height = NUMBER_OF_ROWS_TOBEDISPLAYED * (int)ViewController.ScaleY(ROWHEIGHT_FOR_PRINTERTABLE) +
                                                                                                m_dgPrinters.ColumnHeadersHeight;
                // Width is widened by the scroll-bar width only when the bar is visible, so the
                // 541 px of columns never get squeezed by it.
                VScrollBar vScrollbar = m_dgPrinters.Controls.OfType<VScrollBar>().First();
                if (null != vScrollbar && vScrollbar.Visible)
                {
                    m_dgPrinters.Width = (int)(ViewController.ScaleX(SystemInformation.VerticalScrollBarWidth) +
                                                                    ViewController.ScaleX(PRINTERGRIDWIDTH));
                }
                else
                {
                    m_dgPrinters.Width = (int)ViewController.ScaleX(PRINTERGRIDWIDTH);
                }
                //panel border for printer data grid view
                m_panelBorderPrintersTable.Height = m_dgPrinters.Height + (int)ViewController.ScaleY(2.0f);
                m_panelBorderPrintersTable.Width = m_dgPrinters.Width + (int)ViewController.ScaleX(2.0f);
                
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = exc.ToString();
            }
            return gpResult;
        }


        /// <summary>
        /// 1. This is second function after Init.
        /// 2. It binds the data of the view data to the controls.
        /// </summary>
        /// <param name="m_PrinterViewData"></param>
        /// <returns></returns>
        private GPResult BindData(PrintersViewData m_PrinterViewData)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Suppresses every dirty-flag setter and the cell-change handler while bindings
                // are created. The finally block always clears the flag again, even when a step
                // fails or throws.
                this.m_bUpdatingUIData = true;
                // The grid list is filled and sorted only when empty, so a second BindData, for
                // example from ReLoad, keeps the existing rows and their order. OnRefresh and
                // Flush clear the list explicitly when a fresh copy is needed.
                if (m_PrintersGridList.Count == 0)
                {
                    this.m_PrintersGridList.AddRange(m_PrinterViewData.PrinterList);
                    // Grid rows are ordered by printer name using current-culture string
                    // comparison (PrintCompare). The combo box is bound to PrinterList directly
                    // and keeps that list's own order.
                    this.m_PrintersGridList.Sort(new PrintCompare());
                }

                // Add Data-source for DataGrid View SheetCost, BWCost, ColorCost and PrinterName
                this.m_BindingSourceDGVPrinters.DataSource = this.m_PrintersGridList;
                this.m_dgPrinters.DataSource = this.m_BindingSourceDGVPrinters;

                if (!GPResult.FAILED(gpResult = ColumnAlignment()))
                {
                    if (!GPResult.FAILED(gpResult = SetPrinterDataGridSize()))
                    {
                        // initialization of controls
                        if (!GPResult.FAILED(gpResult = BindingColumnsWithProperty()))
                        {
                            // Formatting is enabled with "###0.00###" in the current culture, so
                            // the box shows 2 to 5 decimals. 3 shows as "3.00" and 0.123456 as
                            // "0.12346". Because the update mode is OnPropertyChanged, every
                            // keystroke that parses is written back to DefaultForNewPrinter.
                            this.m_tbDefaultSheetCost.DataBindings.Add("Text",
                                                                    m_PrinterViewData.PrinterData.DefaultForNewPrinter,
                                                                    "SheetCost", true,
                                                                    DataSourceUpdateMode.OnPropertyChanged, null,
                                                                    "###0.00###",
                                                                    CultureInfo.CurrentCulture);
                            this.m_tbDefaultBWCost.DataBindings.Add("Text",
                                                                    m_PrinterViewData.PrinterData.DefaultForNewPrinter,
                                                                    "BWInkCost", true,
                                                                    DataSourceUpdateMode.OnPropertyChanged, null,
                                                                    "###0.00###",
                                                                    CultureInfo.CurrentCulture);
                            this.m_tbDefaultColorCost.DataBindings.Add("Text",
                                                                        m_PrinterViewData.PrinterData.DefaultForNewPrinter,
                                                                        "ColorInkCost", true,
                                                                        DataSourceUpdateMode.OnPropertyChanged, null,
                                                                        "###0.00###",
                                                                        CultureInfo.CurrentCulture);

                            this.m_lblPageCost.Text = m_PrinterViewData.PageCostText;

                            this.m_cbDefaultPrinter.BeginUpdate();
                            // The combo box is bound to the same PrinterList instance the grid
                            // list was copied from. Changes to a printer object therefore show in
                            // both, although their orders differ.
                            this.m_BindingSourceForTargetPrinter.DataSource = m_PrinterViewData.PrinterList;
                            this.m_cbDefaultPrinter.DataSource = m_BindingSourceForTargetPrinter;
                            // Selection is set by matching the default printer's unique name
                            // rather than by position, because the list is bound once and only its
                            // order or contents change.
                            if (!GPResult.FAILED(gpResult = GetAndSetDefaultPrinterIndex()))
                            {
                                this.m_cbDefaultPrinter.EndUpdate();
                                gpResult.ErrorCode = GPResult.S_OK;
                            }
                        }
                    }
                }  
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "BindData(...) :- " + exc.ToString();
            }
            finally
            {
                this.m_bUpdatingUIData = false;
            }

            return gpResult;
        }

        /// <summary>
        /// 1. This function will be used to activate our view.
        /// 2. Unless activated, the view shouldn't be seen.
        /// 3. There might be some refresh operation carried out as part of this.
        /// </summary>
        /// <returns></returns>
        public override GPResult Activate()
        {
            GPResult gpResult = new GPResult();

            try
            {
                this.m_bUpdatingUIData = true;
                base.Activate();
                m_lblPageCost.Text = m_PrinterViewData.PageCostText;
                // Passes bRefreshFromCore = false, so only the page-cost label is refreshed and
                // the grid and combo box are not rebound.
                GPResult.FAILED(gpResult = this.OnRefresh(false, 2));
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Activate() failed " + exc.ToString();
            }
            finally
            {
                this.m_bUpdatingUIData = false;
            }

            return gpResult;
        }

        /// <summary>
        /// 1/ This function will be called when we want the view to hide from the user.
        /// </summary>
        /// <returns></returns>
        public override GPResult DeActivate()
        {
            GPResult gpResult = new GPResult();

            try
            {
                gpResult = base.DeActivate();
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "DeActivate() failed " + exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// 1. This function will be used to save the changes done to the view, to our store whenever required.
        /// 2. This could be called when the user presses the OK in our dialog.
        /// </summary>
        /// <returns></returns>
        public override GPResult OnOk()
        {
            GPResult gpResult = new GPResult();

            try
            {
                gpResult = m_PrinterViewData.OnOk();
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnOk() :- " + exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// 1. This function will be used to verify the changes done to the view using the data type.
        /// 2. This could be called when the user presses the OK in our dialog. In which case OnOk.
        /// 3. will be called only if this function returns S_OK, meaning the data is verifably correct.
        /// </summary>
        /// <returns></returns>
        public override GPResult OnValidate()
        {
            return base.OnValidate();
        }

        /// <summary>
        /// Event handler For Main window activation. This event is triggered only when we bring the main window into focus
        /// </summary>
        /// <returns></returns>
        public override GPResult OnMainWndActivate()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // The target printer may have changed outside the application while the window was
                // inactive. It is re-read and the combo box selection is matched to it again.
                if (!GPResult.FAILED(gpResult = PrintersViewData.GetInstance.UpdateTargetPrinter()))
                {
                    GPResult.FAILED(gpResult = GetAndSetDefaultPrinterIndex());
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnMainWndActivate() :- " + exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// 1. The is a second type of refresh. This refresh will be used to refresh the view based
        /// 2. on the stored data or whatever data is already read in the controller / ViewData.
        /// </summary>
        /// <returns></returns>
        public override GPResult OnRefresh(bool bRefreshFromCore, ushort unView)
        {
            GPResult gpResult = new GPResult();
            try
            {
                this.m_bUpdatingUIData = true;
                // Bit 2 of unView selects this view. Other bits are for other views and are
                // ignored here.
                if ((unView & 2) == 2)
                {
                    if (true == bRefreshFromCore)
                    {
                        if (GPResult.FAILED(gpResult = m_PrinterViewData.Refresh(bRefreshFromCore)))
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            return gpResult;
                        }
                        else
                        {
                            // The grid list is rebuilt from the refreshed data and re-sorted by
                            // name before the binding source is reset. The reset rebuilds the rows
                            // and raises DataBindingComplete, which reapplies the locked-cell
                            // styling.
                            m_PrintersGridList.Clear();
                            m_PrintersGridList.AddRange(m_PrinterViewData.PrinterList);
                            m_PrintersGridList.Sort(new PrintCompare());
                            m_BindingSourceDGVPrinters.ResetBindings(true);

                            if (GPResult.FAILED(gpResult = SetPrinterDataGridSize()))
                            {
                                gpResult.ErrorMessage = "SetPrinterDataGridSize() failed.";
                                return gpResult;
                            }

                            // initialization of default sheet, bw, color cost text-controls are no required since
                            // the data-bindings are already taken care of
                            m_BindingSourceForTargetPrinter.ResetBindings(true);
                            if (GPResult.FAILED(gpResult = GetAndSetDefaultPrinterIndex()))
                            {
                                return gpResult;
                            }
                        }
                    }
                }
                m_lblPageCost.Text = m_PrinterViewData.PageCostText;
                
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnRefresh() :- " + exc.ToString();
            }
            finally
            {
                this.m_bUpdatingUIData = false;
            }

            return gpResult;
        }

        /// <summary>
        /// 1. This function is used, as a counterpart to Init, to free memory and other connections held.
        /// 2. This function can be used for closing connections to databases that were opened at Init.
        /// 3. Dont flush here any registry data/ config data. But only run time family data.
        /// </summary>
        /// <returns></returns>
        public override GPResult Flush()
        {
            GPResult gpResult = new GPResult();

            try
            {
                this.m_bUpdatingUIData = true;
                // Flush drops the view data's PrinterData and clears all bindings and the grid
                // list. After this the view needs BindData (through ReLoad or Init) before it can
                // be used again.
                this.m_PrinterViewData.PrinterData = null;
                this.m_tbDefaultSheetCost.DataBindings.Clear();
                this.m_tbDefaultBWCost.DataBindings.Clear();
                this.m_tbDefaultColorCost.DataBindings.Clear();
                this.m_cbDefaultPrinter.DataBindings.Clear();
                this.m_PrintersGridList.Clear();
                this.m_dgPrinters.DataSource = null;
                if (GPResult.FAILED(gpResult = this.m_PrinterViewData.Flush()))
                {
                    gpResult.ErrorMessage = "PrintersView_Flush(...):- failed";
                }
                else
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "PrintersView_Flush(...):-" + exc.ToString();
            }
            finally
            {
                m_bUpdatingUIData = false;
            }

            return gpResult;
        }

        /// <summary>
        /// 1.This function will be used to reload the view sequence to get its data freshly from the backend,
        /// 2. this can happen only when the parent view/controller has refreshed himself.
        /// </summary>
        /// <returns></returns>
        public override GPResult ReLoad()
        {
            GPResult gpResult = new GPResult();

            try
            {
                this.m_bUpdatingUIData = true;
                if (GPResult.FAILED(gpResult = m_PrinterViewData.ReLoad()))
                {
                    gpResult.ErrorMessage = "PrintersView_ReLoad(...):- failed.";
                }
                else
                {
                    // ReLoad rebinds through BindData. Because m_PrintersGridList was cleared by
                    // Flush, it is filled and sorted again.
                    if (!GPResult.FAILED(gpResult = this.BindData(m_PrinterViewData)))
                    {
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "PrintersView_ReLoad(...):-" + exc.ToString();
            }
            finally
            {
                this.m_bUpdatingUIData = false;
            }

            return gpResult;
        }

        /// <summary>
        /// 1. Has to return a control ID defined as a common global VIEW_ID
        /// 2. This ID should determine the view in its entirety. No other view can have
        /// 3. the same ID.
        /// </summary>
        /// <returns></returns>
        public override ushort GetID()
        {
            // The view identifier must be unique among all settings views.
            return 104;
        }

        /// <summary>
        /// 1. Has to return the name of the view to be used in the View Selection Window.
        /// 2. Language support to be fom App.GetString_xxx and not fixed Language string.
        /// </summary>
        /// <returns></returns>
        public override string GetViewName()
        {
            return GetTabName();
        }

        /// <summary>
        /// Static function to just get the name of the tab
        /// </summary>
        public static string GetTabName()
        {
            return GPStringResource.IDS_PRINTERS_TAB_TEXT;
        }

        /// <summary>
        /// 1. Can be used to hide any particular tab from being displayed by default.
        /// 2. Has to be used wisely, since to make it visible again, user has to scroll extensively.
        /// 3. and choose the view selection window.
        /// </summary>
        /// <returns></returns>
        public override bool GetDisplayTab()
        {
            return true;
        }
        #endregion //CPrintersView_implementor_members
        #endregion //IGPConfigView_Members

        #region Events
        /// <summary>
        /// This function will be call when default for new printer is loast focus
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">event parameter</param>
        private void OnDefaultForNewPrinterCost_LostFocus(object sender, EventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                //Check for minimum valid value 
                if (string.IsNullOrEmpty(m_tbDefaultSheetCost.Text.Trim()))
                {
                    // An empty default-cost box is refilled with the stored value when it loses
                    // focus, so the bound cost is never left blank.
                    m_tbDefaultSheetCost.Text = m_PrinterViewData.PrinterData.DefaultForNewPrinter.SheetCost
                                                                            .ToString(CultureInfo.CurrentCulture);
                }
                if (string.IsNullOrEmpty(m_tbDefaultColorCost.Text.Trim()))
                {
                    m_tbDefaultColorCost.Text = m_PrinterViewData.PrinterData.DefaultForNewPrinter.ColorInkCost
                                                                            .ToString(CultureInfo.CurrentCulture);
                }
                if (string.IsNullOrEmpty(m_tbDefaultBWCost.Text.Trim()))
                {
                    m_tbDefaultBWCost.Text = m_PrinterViewData.PrinterData.DefaultForNewPrinter.BWInkCost
                                                                            .ToString(CultureInfo.CurrentCulture);
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnDefaultForNewPrinterCost_LostFocus(...) " + exc.ToString();
            }
        }

        /// <summary>
        /// This function get invoked when default for new printer bw cost changes
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event Parameters</param>
        private void OnDefaultBWCost_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (false == m_bUpdatingUIData)
                {
                    // Each default-cost box sets only its own dirty flag, so only edited defaults
                    // are saved. Text set by the view during updates is excluded.
                    m_PrinterViewData.PrinterData.DefaultForNewPrinter.BWInkCostDirtyFlag = true;
                }
                GPResult.FAILED(ValidateCurrency(sender, e));
            }
            catch (Exception exc)
            {
                GPResult.LogException("OnDefaultBWCost_TextChanged():- " + exc.ToString());
            }
        }

        /// <summary>
        /// This function get invoked when default for new printer Color cost changes;
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event Parameters</param>
        private void OnDefaultColorCost_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (false == m_bUpdatingUIData)
                {
                    m_PrinterViewData.PrinterData.DefaultForNewPrinter.ColorInkCostDirtyFlag = true;
                }
                GPResult.FAILED(ValidateCurrency(sender, e));
            }
            catch (Exception exc)
            {
                GPResult.LogException("OnDefaultColorCost_TextChanged():- " + exc.ToString());
            }
        }

        /// <summary>
        /// This function get invoked when default for new printer sheet cost changes;
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event Parameters</param>
        private void OnDefaultSheetCost_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (false == m_bUpdatingUIData)
                {
                    m_PrinterViewData.PrinterData.DefaultForNewPrinter.SheetCostDirtyFlag = true;
                }
                GPResult.FAILED(ValidateCurrency(sender, e));
            }
            catch (Exception exc)
            {
                GPResult.LogException("OnDefaultSheetCost_TextChanged():- " + exc.ToString());
            }
        }
        #endregion // Events

        #region Private_Members
        // This helper function is used to check the currency value in textbox currently it is used for datagridview's currency column
        // and for default for new printer
        private GPResult ValidateCurrency(object sender, EventArgs e)
        {
            GPResult gpResult = new GPResult();
            try
            {
                TextBox onTxtBox = sender as TextBox;
                string strText = onTxtBox.Text;
                // Accepts at most four integer digits, then optionally the current culture's
                // decimal separator and at most five fraction digits. In a culture using ',' the
                // text "1234,56789" matches, while "12345" and "1,234567" do not. An empty string
                // also matches, so a box can be cleared while typing. The separator is escaped
                // with a backslash, so '.' is taken literally rather than as any character.
                Regex regexPat = new Regex(@"^\d{0,4}(\" + m_strCultureDecimalSeparator + @"\d{0,5})?$");
                int textBoxCursorPos = onTxtBox.SelectionStart;
                if (!regexPat.IsMatch(strText))
                {
                    // On a mismatch the character just before the caret is removed, on the rule
                    // that the last keystroke made the text invalid. Typing "5" into "1234" with
                    // the caret at the end gives "12345", and removing index 4 restores "1234".
                    strText = strText.Remove(textBoxCursorPos - 1, 1);
                    onTxtBox.Text = strText;
                    // Puts the caret back where it was before the rejected character, so the user
                    // keeps typing at the same place.
                    onTxtBox.SelectionStart = textBoxCursorPos - 1;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = " textBox_TextChanged():- " + exc.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// This function is to get and set the default printer index for printer combobox.
        /// Since the whole list of combobox is binded at the time of initialization we will not re-bind the list but just get and set index using default printer PUN
        /// </summary>
        /// <returns></returns>
        private GPResult GetAndSetDefaultPrinterIndex()
        {
            GPResult gpResult = new GPResult();
            int iDefaultPrinterIndex = -1;
            try
            {
                for (int counter = 0; counter < m_PrinterViewData.PrinterList.Count; counter++)
                {
                    // Matches on strPUN with ordinal string equality. If no printer matches, the
                    // index stays -1 and the combo box ends up with no selection.
                    if (m_PrinterViewData.DefaultPrinterUniqueName == m_PrinterViewData.PrinterList[counter].strPUN)
                    {
                        iDefaultPrinterIndex = counter;
                        break;
                    }
                }
                // Setting SelectedIndex raises SelectedValueChanged. Callers that must not mark
                // the default printer dirty set m_bUpdatingUIData first (BindData, OnRefresh).
                m_cbDefaultPrinter.SelectedIndex = iDefaultPrinterIndex;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch(Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetAndSetDefaultPrinterIndex " + exc.ToString();
            }
            return gpResult;
        }
        #endregion //Private_Members

        /// <summary>
        /// Dispose Fonts
        /// </summary>
        /// <param name="disposing">Dispose all unmanaged resources</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                // The font was created by this view and is not part of components, so it is
                // disposed separately.
                if (m_smallFont != null)
                    m_smallFont.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// comparer class for comparing printer name
        /// </summary>
        class PrintCompare : IComparer<PrinterInfoExt>
        {
            public int Compare(PrinterInfoExt Info1, PrinterInfoExt Info2)
            {
                // Culture-sensitive comparison, so the grid order follows the user's language
                // rules rather than raw character codes.
                return string.Compare(Info1.PrinterName, Info2.PrinterName, StringComparison.CurrentCulture);
            }
        }
    }
}
