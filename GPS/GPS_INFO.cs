/*
 * Draws a vertical gauge: a fixed 31-pixel title strip on top, a 25-pixel number strip at the
 * bottom, and a value bar between them whose height is the share Value/MaxNum of the space below
 * the title. Value, MinNum and MaxNum each reapply the fixed strip sizes, check the new number
 * against the other two, then recompute the bar. Load and Resize only restore the two strips, so
 * the bar follows width through its designer anchors and follows height only on the next property
 * set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GPS
{
    public partial class GPS_INFO : UserControl
    {
        /// <summary>
        /// Starts at 100 so the bar formula never divides by zero before MaxNum is first set.
        /// </summary>
        private int _MaxNum = 100;
        public GPS_INFO()
        {
            InitializeComponent();
        }

        public Color BottomColor
        {
            get { return lab_num.BackColor; }
            set { lab_num.BackColor = value; }
        }


        public string NumText
        {
            get { return lab_num.Text; }
            set
            {
                lab_num.Text = value;
            }
        }

        public string TitleText
        {
            get { return lab_title.Text; }
            set { lab_title.Text = value; }
        }

        public int MaxNum
        {
            get { return _MaxNum; }
            set
            {
                lab_title.Height = 31;
                lab_num.Height = 25;
                lab_num.Top = this.Height - lab_num.Height;
                // Zero, negative or below-MinNum values are ignored without notice, although the
                // strip layout above has already run.
                if (value <= 0) return;
                if (value < this._MinNum) return;
                _MaxNum = value;
                lab_value.Height = (this.Height - lab_title.Height) * _Value / this._MaxNum;
                lab_value.Top = this.Height - lab_value.Height - lab_num.Height;
            }
        }
        private int _MinNum;
        public int MinNum
        {
            get { return _MinNum; }
            set
            {
                lab_title.Height = 31;
                lab_num.Height = 25;
                lab_num.Top = this.Height - lab_num.Height;
                // A minimum above the current maximum is ignored, so raise MaxNum before raising
                // MinNum.
                if (this._MaxNum < value) return;
                _MinNum = value;
                lab_value.Height = (this.Height - lab_title.Height) * _Value / this._MaxNum;
                lab_value.Top = this.Height - lab_value.Height - lab_num.Height;
            }
        }
        private int _Value;
        public int Value
        {

            get { return _Value; }
            set
            {
                lab_title.Height = 31;
                lab_num.Height = 25;
                lab_num.Top = this.Height - lab_num.Height;
                // Values outside MinNum..MaxNum are dropped without effect, so set the range
                // before the value.
                if (value < this._MinNum) return;
                if (value > this._MaxNum) return;
                _Value = value;
                // Integer math truncates: with Height 436, Value 50 and MaxNum 100 this gives
                // (436-31)*50/100 = 202, and the next line sets Top = 436-202-25 = 209.
                lab_value.Height = (this.Height - lab_title.Height) * _Value / this._MaxNum;
                lab_value.Top = this.Height - lab_value.Height - lab_num.Height;
                // The title strip shows each accepted value, replacing any text set through
                // TitleText.
                this.lab_title.Text = value.ToString();

            }
        }

        private void GPS_INFO_Resize(object sender, EventArgs e)
        {
            lab_title.Top = 0;
            lab_title.Height = 31;
            lab_title.Width = this.Width;
            lab_num.Height = 25;
            lab_num.Width = this.Width;
            lab_num.Top = this.Height - lab_num.Height;
        }

        private void GPS_INFO_Load(object sender, EventArgs e)
        {
            lab_title.Top = 0;
            lab_title.Height = 31;
            lab_title.Width = this.Width;
            lab_num.Height = 25;
            lab_num.Width = this.Width;
            lab_num.Top = this.Height - lab_num.Height;
        }
     


      
    }
}
