using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;


namespace WebReports.UI.Controls {
	/// <summary>Schedule Dialog UI</summary>
	public class ScheduleRecurrenceCtrl : UserControl {
		#region Protected Controls

		/// <summary>Schedule Name control</summary>
		protected HtmlGenericControl ScheduleNameDiv;
        // End ScheduleNameDiv

        /// <summary>Schedule Name label</summary>
		protected HtmlGenericControl ScheduleNameLbl;


		protected HtmlInputText Fake_Username;
		protected HtmlInputPassword Fake_Password;


		/// <summary>Schedule Name input</summary>
		protected HtmlInputText ScheduleNameInput;


        /// <summary>Schedule cache visibility control</summary>
		protected HtmlGenericControl ScheduleCacheVisibilityDiv;
        // End ScheduleCacheVisibilityDiv

        /// <summary>Schedule Cache Visibility label</summary>
        protected HtmlGenericControl CacheVisibilityLbl;

        /// <summary>Schedule Cache Visibility dropdown</summary>
        protected HtmlSelect CacheVisibilityDD;

        /// <summary>Schedule Cache Visibility textblcok</summary>
        protected HtmlGenericControl CacheVisibilityTb;


		/// <summary>Schedule export type control</summary>
		protected HtmlGenericControl ExportTypeDiv;
        // End ExportTypeDiv

        /// <summary>Schedule ExportType label</summary>
		protected HtmlGenericControl ScheduleExportTypeLbl;

		/// <summary>Schedule Export Type dropdown</summary>
		protected HtmlSelect ExportTypeDD;


		protected HtmlGenericControl ScheduleNamePasswordWrapper;

		protected HtmlGenericControl SchedulePasswordLbl;

		protected HtmlGenericControl SchedulePasswordRequiredLbl;

		protected HtmlGenericControl SchedulePasswordOptionalLbl;

		/// <summary>Schedule password</summary>
		protected HtmlInputText SchedulePassword;


		protected HtmlGenericControl ScheduleConfirmPasswordLbl;

		/// <summary>Confirm password</summary>
		protected HtmlInputText ScheduleConfirmPassword;


		/// <summary>Execute Immediately control</summary>
		protected HtmlGenericControl ImmediateModeDiv;
        // End ImmediateModeDiv

        /// <summary>Executed Immediately control</summary>
		protected HtmlInputCheckBox ExecuteImmediatelyCB;

		/// <summary>Execute Immediately label</summary>
		protected HtmlGenericControl ScheduleExecuteImmediatelyLbl;


		/// <summary>Schedule recurrence lower container</summary>
		protected HtmlGenericControl ScheduleRecurrenceLowerContainer;
        // End Schedule recurrence lower container

        /// <summary>Alert small image</summary>
		protected HtmlImage AlertSmall;

		/// <summary>Time Zone Message</summary>
		protected HtmlGenericControl ScheduleTimeZoneMsg;


		/// <summary>Schedule Time Legend</summary>
		protected HtmlGenericControl ScheduleTimeLegendLbl;

		/// <summary>Schedule time</summary>
		protected HtmlGenericControl ScheduleTimeLbl;


		/// <summary>Schedule time edit control</summary>
		protected DateTimeEditCtrl ScheduleTime;


		/// <summary>Repeat every container</summary>
		protected HtmlGenericControl RepeatEveryContainer;
        // End RepeatEveryContainer

        /// <summary>Repeat every cb</summary>
		protected HtmlInputCheckBox RepeatEveryCB;

		/// <summary>Repeat everylabel</summary>
		protected HtmlGenericControl ScheduleRepeatEveryLbl;


		/// <summary>Repeat every input container</summary>
		protected HtmlGenericControl RepeatEveryInputContainer;
        // End RepeatEveryInputContainer

        /// <summary>Schedule Recurrence pattern label</summary>
		protected HtmlGenericControl ScheduleRecurrencePatternLbl;


		/// <summary>Schedule Recurrence Type div</summary> 
		protected HtmlGenericControl ScheduleRecurrenceTypeDiv;
        // End ScheduleRecurrenceTypeDiv

        /// <summary>Once type div</summary>
		protected HtmlGenericControl OnceRBDiv; 

		/// <summary>Once type radio button</summary> 
		protected HtmlInputRadioButton OnceRB; 

		/// <summary>Once type label</summary> 
		protected HtmlGenericControl ScheduleRecurrenceOnceLbl; 


		/// <summary>Daily type div</summary>
		protected HtmlGenericControl DailyRBDiv; 

		/// <summary>Daily type radio button</summary>
		protected HtmlInputRadioButton DailyRB; 

		/// <summary>Daily type label</summary>
		protected HtmlGenericControl ScheduleRecurrenceDailyLbl; 


		/// <summary>Weekly type div</summary>
		protected HtmlGenericControl WeeklyRBDiv; 

		/// <summary>Weekly type radio button</summary>
		protected HtmlInputRadioButton WeeklyRB; 

		/// <summary>Weekly type label</summary>
		protected HtmlGenericControl ScheduleRecurrenceWeeklyLbl; 


		/// <summary>Monthly type div</summary>
		protected HtmlGenericControl MonthlyRBDiv; 

		/// <summary>Monthly type radio button</summary> 
		protected HtmlInputRadioButton MonthlyRB; 

		/// <summary>Monthly type label</summary> 
		protected HtmlGenericControl ScheduleRecurrenceMonthlyLbl; 


		/// <summary>Yearly type div</summary> 
		protected HtmlGenericControl YearlyRBDiv; 

		/// <summary>Yearly type radio button</summary>
		protected HtmlInputRadioButton YearlyRB; 

		/// <summary>Yearly type label</summary> 
		protected HtmlGenericControl ScheduleRecurrenceYearlyLbl;


		/// <summary>Once container</summary>
		protected HtmlGenericControl OnceContainer;
        // End OnceContainer

        /// <summary>Once date label</summary> 
		protected HtmlGenericControl ScheduleRecurrenceOnceDateLbl; 


		/// <summary>Once date control</summary> 
		protected DateTimeEditCtrl OnceDate;


		/// <summary>Daily container</summary>
		protected HtmlGenericControl DailyContainer;
        // End DailyContainer

        /// <summary>Every n day pattern</summary> 
		protected HtmlGenericControl EveryNDaysPattern; 

		/// <summary>Every n day radiobutton</summary> 
		protected HtmlInputRadioButton DailyEveryNDaysRB; 

		/// <summary>Every Weekday pattern</summary> 
		protected HtmlGenericControl EveryWeekdayPattern; 

		/// <summary>Daily Every Weekday radiobutton</summary> 
		protected HtmlInputRadioButton DailyEveryWeekdayRB; 

		
		/// <summary>Weekly Container control</summary> 
		protected HtmlGenericControl WeeklyContainer;
        // End WeeklyContainer

        /// <summary>Recur n wees pattern</summary> 
		protected HtmlGenericControl RecurNWeeksPattern; 

		/// <summary>Recur n weeks days</summary> 
		protected HtmlGenericControl RecurNWeeksDays; 

		/// <summary>Work day 1 checkbox</summary> 
		protected HtmlInputCheckBox DayOfWeek1CB; 

		/// <summary>Work day 1 label</summary> 
		protected HtmlGenericControl CalendarDayOfWeek1; 


		/// <summary>Work day 2 checkbox</summary> 
		protected HtmlInputCheckBox DayOfWeek2CB; 

		/// <summary>Work day 2 label</summary> 
		protected HtmlGenericControl CalendarDayOfWeek2; 


		/// <summary>Work day 3 checkbox</summary> 
		protected HtmlInputCheckBox DayOfWeek3CB; 

		/// <summary>Work day 3 label</summary> 
		protected HtmlGenericControl CalendarDayOfWeek3; 


		/// <summary>Work day 4 checkbox</summary> 
		protected HtmlInputCheckBox DayOfWeek4CB; 

		/// <summary>Work day 4 label</summary> 
		protected HtmlGenericControl CalendarDayOfWeek4; 


		/// <summary>Work day 5 checkbox</summary> 
		protected HtmlInputCheckBox DayOfWeek5CB; 


		/// <summary>Work day 5 label</summary> 
		protected HtmlGenericControl CalendarDayOfWeek5; 


		/// <summary>Work day 6 checkbox</summary> 
		protected HtmlInputCheckBox DayOfWeek6CB; 

		/// <summary>Work day 6 label</summary> 
		protected HtmlGenericControl CalendarDayOfWeek6; 

		/// <summary>Work day 7 checkbox</summary> 
		protected HtmlInputCheckBox DayOfWeek7CB;

		/// <summary>Work day 7 label</summary> 
		protected HtmlGenericControl CalendarDayOfWeek7; 


		/// <summary>Monthly container</summary> 
		protected HtmlGenericControl MonthlyContainer;
        // End MonthlyContainer

        /// <summary>SpecificDayOfMonth pattern</summary> 
		protected HtmlGenericControl SpecificDayOfMonthPattern; 

		/// <summary>SpecificDayOfMonth radiobutton</summary> 
		protected HtmlInputRadioButton SpecificDayOfMonthRB; 

		/// <summary>RelativeDayOfMonth pattern</summary> 
		protected HtmlGenericControl RelativeDayOfMonthPattern; 

		/// <summary>RelativeDayOfMonth radiobutton</summary> 
		protected HtmlInputRadioButton RelativeDayOfMonthRB; 

		/// <summary>Yearly container</summary> 
		protected HtmlGenericControl YearlyContainer;
        // End YearlyContainer

        /// <summary>SpecificDayOfYear pattern</summary> 
		protected HtmlGenericControl SpecificDayOfYearPattern; 

		/// <summary>SpecificDayOfYear radiobutton</summary> 
		protected HtmlInputRadioButton SpecificDayOfYearRB; 

		/// <summary>RelativeDayOfYear pattern</summary> 
		protected HtmlGenericControl RelativeDayOfYearPattern; 

		/// <summary>RelativeDayOfYear radiobutton</summary> 
		protected HtmlInputRadioButton RelativeDayOfYearRB; 



		/// <summary>Recurrence range container</summary>
		protected HtmlGenericControl RangeOfRecurrenceDiv;
        // End RangeOfRecurrenceDiv

        /// <summary>Range of recurrence container</summary>
		protected HtmlGenericControl RangeOfRecurrenceFieldSet;

		/// <summary>Schedule Recurrence Range label</summary>
		protected HtmlGenericControl ScheduleRecurrenceRangeLbl;

		/// <summary>Schedule Range start label</summary>
		protected HtmlGenericControl ScheduleRangeStartLbl; 


		/// <summary>Start date control</summary>
		protected DateTimeEditCtrl RangeStartDate;


		/// <summary>Range No End RB Container</summary>
		protected HtmlGenericControl RangeNoEndRBContainer;

		/// <summary>Range No End RB</summary>
		protected HtmlInputRadioButton RangeNoEndRB;

		/// <summary>RangeNoEnd label</summary>
		protected HtmlGenericControl ScheduleRangeNoEndLbl;


		/// <summary>EndAfterOccurrence Range container</summary>
		protected HtmlGenericControl EndAfterOccurrenceRange;
        // End EndAfterOccurrenceRange

        /// <summary>RangeEndOccurencesRB</summary>
		protected HtmlInputRadioButton RangeEndNOccurencesRB;


		/// <summary>EndAfterDate Range container</summary>
		protected HtmlGenericControl EndAfterDateRange;
        // End EndAfterDateRange

        /// <summary>Range EndDate radio button</summary>
		protected HtmlInputRadioButton RangeEndDateRB;


		/// <summary>Job Type</summary> 
		protected HtmlInputHidden JobType;

        #endregion Protected Controls


        #region Member Variables

        /// <summary>CSS Class of the select boxes</summary>
        private const string SelectCssClass = "wrPhraseElement wrInputText";

        /// <summary>Logger</summary>
        private Logger logger = Log.GetLogger("Lanvalin Logger");

		/// <summary>Page info</summary>
		private PageInfo pageInfo;

		/// <summary>Reference to Scheduler Job being edited</summary>
		private WebReports.Api.Scheduler.SchedulerJob schedulerJob = null;

		/// <summary>Control that accepts number, inside <c>EveryNDaysPattern</c></summary>
		private NumericEditCtrl DailyEveryNDays = null;

		/// <summary>Control that accepts number, inside <c>RecurNWeeksDays</c></summary>
		private NumericEditCtrl WeeklyEveryNWeeks = null;

		/// <summary>Control that accepts number, inside <c>SpecificDayOfMonthPattern</c></summary>
		private NumericEditCtrl MonthlySpecificDayNumber = null;

		/// <summary>Control that accepts number, inside <c>SpecificDayOfMonthPattern</c></summary>
		private NumericEditCtrl MonthlySpecificEveryNMonths = null;

		/// <summary>Control that displays day position options, inside <c>RelativeDayOfMonthPattern</c>; selection can be first, second, third, fourth or last</summary>
		private HtmlGenericControl MonthlyDayPosition = null;

		/// <summary>Control that displays day of week options, inside <c>RelativeDayOfMonthPattern</c>; selection can be day, weekday, weekendday or one of {sun, mon, tue, wed, thu, fri, sat} to represent day of week</summary>
		private HtmlGenericControl MonthlyDayOfWeek = null;
		// End RelativeDayOfMonthPattern

		/// <summary>Control that accepts number, inside <c>RelativeDayOfMonthPattern</c></summary>
		private NumericEditCtrl MonthlyRelativeEveryNMonths = null;

		/// <summary>Control that displays month options, inside <c>YearlyContainer</c>; selection can be {1, 2, 3, ..., 12} to represent the 12 months</summary>
		private HtmlGenericControl YearlySpecificMonth = null;

		/// <summary>Control that accepts number, inside <c>SpecificDayOfYearPattern</c></summary>
		private NumericEditCtrl YearlySpecificDayNumber = null;
		
		/// <summary>Control that displays day position options, inside <c>RelativeDayOfYearPattern</c>; selection can be first, second, third, fourth or last</summary>
		private HtmlGenericControl YearlyRelativeDayPosition = null;

		/// <summary>Control that displays day of week options, inside <c>RelativeDayOfYearPattern</c>; selection can be day, weekday, weekendday or one of {sun, mon, tue, wed, thu, fri, sat} to represent day of week</summary>
		private HtmlGenericControl YearlyRelativeDayOfWeek = null;
		// End RelativeDayOfYearPattern

		/// <summary>Control that displays month options, inside <c>YearlyContainer</c>; selection can be {1, 2, 3, ..., 12} to represent the 12 months</summary>
		private HtmlGenericControl YearlyRelativeMonth = null;

		/// <summary>Control that accepts number, inside <c>EndAfterOccurrenceRange</c></summary>
		private NumericEditCtrl RangeOccurrenceNumber = null;

		/// <summary>Control that accepts date, inside <c>EndAfterDateRange</c></summary>
		private DateTimeEditCtrl RangeEndDate = null;

		/// <summary>Control that accepts number, inside <c>RepeatEveryInputContainer</c></summary>
		private NumericEditCtrl RepeatEveryHours = null;

		/// <summary>Control that accepts number, inside <c>RepeatEveryInputContainer</c></summary>
		private NumericEditCtrl RepeatEveryMinutes = null;

		/// <summary>Control that accepts time, inside <c>RepeatEveryInputContainer</c></summary>
		private DateTimeEditCtrl RepeatEveryEndTime = null;
		#endregion

		/// <summary>Triggers various actions when page is generated</summary>
		/// <param name="sender">System parameter; who triggers page to update</param>
		/// <param name="e">System parameter; event information</param>
		protected void Page_Load(object sender, EventArgs e) {
			UIUtilities.RegisterJavascriptResource(this, "ScheduleRecurrenceCtrl");
			// Setup output excel based on selected reports
			bool isExcel = true;
			bool isPdf = true;
			bool isRtf = true;
            bool isCSV = true;

            // For a chained report, each export format is offered only if every member report
            // allows it; one member that disallows a format removes it for the whole chain.
            // Members that fail to load as a Report are skipped and do not restrict anything.
            if (pageInfo.ReportObjectFactory.Active.ReportType == wrReportType.ChainedReport) {
				// loading a member makes it the active report: the chained report is made active again after the loop
				ReportObject chainedReport = pageInfo.ReportObjectFactory.Active;
				foreach (WebReports.Api.Composite.Chained.ReportItem reportItem in ((WebReports.Api.Composite.Chained.ChainedReport)pageInfo.ReportObjectFactory.Active).ReportItems) {
					Report reportRef = pageInfo.ReportObjectFactory.LoadFromRepository(reportItem.Report, reportItem.UdfData, false) as Report;
					if (reportRef != null) {
						if (!reportRef.AllowOutputExcel) {
							isExcel = false;
						}

						if (!reportRef.AllowOutputPdf) {
							isPdf = false;
						}

						if (!reportRef.AllowOutputRtf) {
							isRtf = false;
						}

                        if (!reportRef.AllowOutputCsv) {
                            isCSV = false;
                        }
                    }
				}
				pageInfo.ReportObjectFactory.Active = chainedReport;
			}

			// A format is added only when three conditions hold: the active report allows it, the
			// global setup allows it, and (for chained reports) every member allows it. If all of
			// them fail, the dropdown stays empty.
			if (pageInfo.ReportObjectFactory.Active.AllowOutputExcel && pageInfo.SetupData.General.AllowExcelOutput && isExcel) {
				ExportTypeDD.Items.Add(new ListItem("Excel", "excel"));
			}
			if (pageInfo.ReportObjectFactory.Active.AllowOutputPdf && pageInfo.SetupData.General.AllowPdfOutput && isPdf) {
				ExportTypeDD.Items.Add(new ListItem("PDF", "pdf"));
			}
			if (pageInfo.ReportObjectFactory.Active.AllowOutputRtf && pageInfo.SetupData.General.AllowRtfOutput && isRtf) {
				ExportTypeDD.Items.Add(new ListItem("RTF", "rtf"));
			}
            if (pageInfo.ReportObjectFactory.Active.AllowOutputCsv && pageInfo.SetupData.General.AllowCsvOutput && isCSV) {
                ExportTypeDD.Items.Add(new ListItem("CSV", "csv"));
            }

            // Set labels for radio buttons
            ScheduleRecurrenceOnceLbl.Attributes["for"] = OnceRB.ClientID;
			ScheduleRecurrenceDailyLbl.Attributes["for"] = DailyRB.ClientID;
			ScheduleRecurrenceWeeklyLbl.Attributes["for"] = WeeklyRB.ClientID;
			ScheduleRecurrenceMonthlyLbl.Attributes["for"] = MonthlyRB.ClientID;
			ScheduleRecurrenceYearlyLbl.Attributes["for"] = YearlyRB.ClientID;

			// Attach labels to the checkboxes
			CalendarDayOfWeek1.Attributes["for"] = DayOfWeek1CB.ClientID;
			CalendarDayOfWeek2.Attributes["for"] = DayOfWeek2CB.ClientID;
			CalendarDayOfWeek3.Attributes["for"] = DayOfWeek3CB.ClientID;
			CalendarDayOfWeek4.Attributes["for"] = DayOfWeek4CB.ClientID;
			CalendarDayOfWeek5.Attributes["for"] = DayOfWeek5CB.ClientID;
			CalendarDayOfWeek6.Attributes["for"] = DayOfWeek6CB.ClientID;
			CalendarDayOfWeek7.Attributes["for"] = DayOfWeek7CB.ClientID;

			// Attach label to radio button
			ScheduleRangeNoEndLbl.Attributes["for"] = RangeNoEndRB.ClientID;
            ScheduleExecuteImmediatelyLbl.Attributes["for"] = ExecuteImmediatelyCB.ClientID;
			ScheduleRepeatEveryLbl.Attributes["for"] = RepeatEveryCB.ClientID;

            // Hide Repeat Every Container if it should not be shown
            RepeatEveryContainer.Visible = pageInfo.SetupData.General.IsShowScheduleIntradayRecurrence;

            // Hide No End Date fields if No End Date selection should not be shown
            if (!pageInfo.SetupData.General.IsShowScheduleNoEndDate) {
                // When the no-end option is hidden, a range choice must still be selected, so the
                // occurrence count is preselected. LoadData clears all three range buttons for an
                // existing job and re-checks the one stored in the job.
                RangeNoEndRBContainer.Style["display"] = "none";
                RangeEndNOccurencesRB.Checked = true;
            }

            // Populate visibility
            CacheVisibilityDD.Items.Add(GetListItem("CacheVisibilityUser", ((int)WebReports.Api.wrCacheVisibility.User).ToString()));
            // The visibility options form a ladder by the configured level. User is always
            // offered, Company at Company level or above, and Global only at exactly Global. The
            // item values are the enum's integer values, which LoadData later matches against.
            if (pageInfo.SetupData.General.CacheVisibilityLevel >= WebReports.Api.wrCacheVisibility.Company) {
                CacheVisibilityDD.Items.Add(GetListItem("CacheVisibilityCompany", ((int)WebReports.Api.wrCacheVisibility.Company).ToString()));
            }
            if (pageInfo.SetupData.General.CacheVisibilityLevel == WebReports.Api.wrCacheVisibility.Global) {
                CacheVisibilityDD.Items.Add(GetListItem("CacheVisibilityGlobal", ((int)WebReports.Api.wrCacheVisibility.Global).ToString()));
            }

			// Populate and create the pattern markup
			CreateRecurrenceMarkup();

			// This runs before LoadData, which overwrites the password values but not the title
			// and data-data attributes set here.
			SetPasswordRequirement();

            // Load SchedulerJob object
            LoadData();
            // The inputs are declared as text inputs and switched to password type only in the
            // rendered attribute.
            SchedulePassword.Attributes["type"] = "password";
			ScheduleConfirmPassword.Attributes["type"] = "password";

			// Attach help to dialog, since when operating on several reports, we need to attach the help inside each dialog
			UIExtentions.AddHelpKey(this, "tabScheduleRecurrence");

            // The cache visibility block is hidden unconditionally after every layout decision,
            // including the cache and ETL layouts. Its dropdown is still populated and given a
            // value.
            ScheduleCacheVisibilityDiv.Style["Display"] = "none";
        }

        /// <summary>
        /// This is the reduced layout for cache jobs. It hides name, export type, immediate mode,
        /// range and pattern choice, but leaves repeat-every and cache visibility untouched.
        /// </summary>
        private void SetCacheLayout() {
            ScheduleNameDiv.Style["Display"] = "none";
            ExportTypeDiv.Style["Display"] = "none";
            ImmediateModeDiv.Style["Display"] = "none";
            RangeOfRecurrenceDiv.Style["Display"] = "none";
            ScheduleRecurrenceTypeDiv.Style["Display"] = "none";
        }

        /// <summary>
        /// This is the reduced layout for ETL jobs. It is the same as the cache layout but also
        /// hides cache visibility, and it forces the intraday repeat block visible regardless of
        /// the setup flag.
        /// </summary>
        private void SetEtlLayout() {
            ScheduleNameDiv.Style["Display"] = "none";
            ExportTypeDiv.Style["Display"] = "none";
            ImmediateModeDiv.Style["Display"] = "none";
            RangeOfRecurrenceDiv.Style["Display"] = "none";
            ScheduleRecurrenceTypeDiv.Style["Display"] = "none";
            ScheduleCacheVisibilityDiv.Style["Display"] = "none";
            RepeatEveryContainer.Visible = true;
        }

        /// <summary>Sets page information object</summary>
        public PageInfo PageInfo {
			// This must be assigned before Page_Load, which reads pageInfo without a null check.
			// The value is also passed to the three declared date/time controls; controls created
			// later by the phrase callbacks take it from the field.
			set {
				pageInfo = value;
				ScheduleTime.PageInfo = value;
				OnceDate.PageInfo = value;
				RangeStartDate.PageInfo = value;
			}
		}

		/// <summary>Sets reference to SchedulerJob being edited</summary>
		public WebReports.Api.Scheduler.SchedulerJob SchedulerJob {
			// This is optional. When no job is set, LoadData stops after the export type and
			// password wrapper, and the dialog shows the defaults built in Page_Load.
			set {
				this.schedulerJob = value;
			}
		}

		/// <summary>Populates the markup for the recurrence pattern</summary>
		private void CreateRecurrenceMarkup() {
			// CreatePhrase is given the placeholder names of each language phrase and calls the
			// callback with values such as "{DayNumber}". Each callback compares against the
			// braced form, so a name added here needs a matching branch in its callback.
			UIUtilities.CreatePhrase(pageInfo, EveryNDaysPattern, "ScheduleRecurrenceEveryNDaysTxt", new string[] { "DayNumber" }, DailyEveryNDaysCallback);
			UIUtilities.CreatePhrase(pageInfo, EveryWeekdayPattern, "ScheduleRecurrenceEveryWeekdayTxt", null, null);
			UIUtilities.CreatePhrase(pageInfo, RecurNWeeksPattern, "ScheduleRecurrenceWeeklyTxt", new string[] { "WeekNumber" }, WeeklyRecurNWeeksCallback);
			UIUtilities.CreatePhrase(pageInfo, SpecificDayOfMonthPattern, "ScheduleRecurrenceSpecificMonthlyTxt", new string[] { "DayNumber", "MonthNumber" }, MonthlySpecificDayOfMonthCallback);
			UIUtilities.CreatePhrase(pageInfo, RelativeDayOfMonthPattern, "ScheduleRecurrenceRelativeMonthlyTxt", new string[] { "DayPosition", "DayOfWeek", "MonthNumber" }, MonthlyRelativeDayOfMonthCallback);
			UIUtilities.CreatePhrase(pageInfo, SpecificDayOfYearPattern, "ScheduleRecurrenceSpecificYearlyTxt", new string[] { "Month", "DayNumber" }, YearlySpecificDayOfYearCallback);
			UIUtilities.CreatePhrase(pageInfo, RelativeDayOfYearPattern, "ScheduleRecurrenceRelativeYearlyTxt", new string[] { "DayPosition", "DayOfWeek", "Month" }, YearlyRelativeDayOfYearCallback);
			UIUtilities.CreatePhrase(pageInfo, EndAfterOccurrenceRange, "ScheduleRecurrenceEndOccurrenceTxt", new string[] { "OccurrenceNumber" }, RangeOccurrenceCallback);
			UIUtilities.CreatePhrase(pageInfo, EndAfterDateRange, "ScheduleRecurrenceEndDateTxt", new string[] { "EndDate" }, RangeDateCallback);
			UIUtilities.CreatePhrase(pageInfo, RepeatEveryInputContainer, "ScheduleRecurrenceRepeatEveryTxt", new string[] { "Hours", "Minutes", "EndTime" }, RepeatEveryCallback);
		}

		/// <summary>Populates the Daily pattern, i.e., "Every {n} day{s}"</summary>
		/// <param name="groupValue">group_name value of a markup-block to be processed; expected as {DayNumber}</param>
		private void DailyEveryNDaysCallback(string groupValue) {
			// Each numeric control is created only when its placeholder appears in the phrase. If
			// a translation drops the placeholder, the field stays null and LoadData will fail
			// when it writes to it.
			int defaultvalue = 1;
			if (groupValue == "{DayNumber}") {
				DailyEveryNDays = new NumericEditCtrl();
				DailyEveryNDays.PageInfo = this.pageInfo;
				DailyEveryNDays.ID = "DailyEveryNDays";
				DailyEveryNDays.Is10Pt = true;
				DailyEveryNDays.CssClass = "wrPhraseElement wrScheduleRecurrenceNumericEdit";
				DailyEveryNDays.MinValue = 1;
				DailyEveryNDays.Value = defaultvalue;
				this.EveryNDaysPattern.Controls.Add(DailyEveryNDays);
			}
		}

		/// <summary>Populates the Weekly pattern, i.e., "Recur every {n} week(s) on", followed by day of week checkboxes</summary>
		/// <param name="groupValue">group_name value of a markup-block to be processed; expected as {WeekNumber}</param>
		private void WeeklyRecurNWeeksCallback(string groupValue) {
			int defaultvalue = 1;
			if (groupValue == "{WeekNumber}") {
				WeeklyEveryNWeeks = new NumericEditCtrl();
				WeeklyEveryNWeeks.PageInfo = this.pageInfo;
				WeeklyEveryNWeeks.ID = "WeeklyEveryNWeeks";
				WeeklyEveryNWeeks.Is10Pt = true;
				WeeklyEveryNWeeks.CssClass = "wrPhraseElement wrScheduleRecurrenceNumericEdit";
				WeeklyEveryNWeeks.MinValue = 1;
				WeeklyEveryNWeeks.Value = defaultvalue;
				this.RecurNWeeksPattern.Controls.Add(WeeklyEveryNWeeks);
			}
		}

		/// <summary>Populates the SpecificDayOfMonth pattern, i.e., "Day {dd } of every {m} month(s)"</summary>
		/// <param name="groupValue">group_name value of a markup-block to be processed; expected as {DayNumber} or {MonthNumber}</param>
		private void MonthlySpecificDayOfMonthCallback(string groupValue) {
			int defaultvalue = 1;
			if (groupValue == "{DayNumber}") {
				MonthlySpecificDayNumber = new NumericEditCtrl();
				MonthlySpecificDayNumber.PageInfo = this.pageInfo;
				MonthlySpecificDayNumber.ID = "MonthlySpecificDayNumber";
				MonthlySpecificDayNumber.Is10Pt = true;
				MonthlySpecificDayNumber.CssClass = "wrPhraseElement wrScheduleRecurrenceNumericEdit";
				MonthlySpecificDayNumber.MinValue = 1;
				// The day is capped at 31 whatever the month; how shorter months are handled is
				// left to the scheduler.
				MonthlySpecificDayNumber.MaxValue = 31;
				MonthlySpecificDayNumber.Value = defaultvalue;
				this.SpecificDayOfMonthPattern.Controls.Add(MonthlySpecificDayNumber);
			} else if (groupValue == "{MonthNumber}") {
				MonthlySpecificEveryNMonths = new NumericEditCtrl();
				MonthlySpecificEveryNMonths.PageInfo = this.pageInfo;
				MonthlySpecificEveryNMonths.ID = "MonthlySpecificEveryNMonths";
				MonthlySpecificEveryNMonths.Is10Pt = true;
				MonthlySpecificEveryNMonths.CssClass = "wrPhraseElement wrScheduleRecurrenceNumericEdit";
				MonthlySpecificEveryNMonths.MinValue = 1;
				MonthlySpecificEveryNMonths.Value = defaultvalue;
				this.SpecificDayOfMonthPattern.Controls.Add(MonthlySpecificEveryNMonths);
			}
		}


		/// <summary>
		/// This builds the intraday repeat phrase: an interval of hours (0-23) and minutes (0-59),
		/// plus an end time. The default interval is 1 hour 0 minutes.
		/// </summary>
		private void RepeatEveryCallback(string groupValue) {
			int defaultvalue = 1;
			if (groupValue == "{Hours}") {
				this.RepeatEveryHours = new NumericEditCtrl();
				this.RepeatEveryHours.PageInfo = this.pageInfo;
				this.RepeatEveryHours.ID = "RepeatEveryHours";
				this.RepeatEveryHours.Is10Pt = true;
				this.RepeatEveryHours.CssClass = "wrPhraseElement wrScheduleRecurrenceNumericEdit";
				this.RepeatEveryHours.MinValue = 0;
				this.RepeatEveryHours.MaxValue = 23;
				this.RepeatEveryHours.Value = defaultvalue; // UI defaults to 1
				// BlankWhenZero is turned off so that a zero hour or minute still shows "0" rather
				// than an empty box, since 0 is a valid part of an interval such as 0 h 30 min.
				this.RepeatEveryHours.BlankWhenZero = false;
				this.RepeatEveryInputContainer.Controls.Add(this.RepeatEveryHours);
			} else if (groupValue == "{Minutes}") {
				this.RepeatEveryMinutes = new NumericEditCtrl();
				this.RepeatEveryMinutes.PageInfo = this.pageInfo;
				this.RepeatEveryMinutes.ID = "RepeatEveryMinutes";
				this.RepeatEveryMinutes.Is10Pt = true;
				this.RepeatEveryMinutes.CssClass = "wrPhraseElement wrScheduleRecurrenceNumericEdit";
				this.RepeatEveryMinutes.MinValue = 0;
				this.RepeatEveryMinutes.MaxValue = 59;
				this.RepeatEveryMinutes.Value = 0; // UI defaults to 0
				this.RepeatEveryMinutes.BlankWhenZero = false;
				this.RepeatEveryInputContainer.Controls.Add(this.RepeatEveryMinutes);
            } else if (groupValue == "{EndTime}") {
				this.RepeatEveryEndTime = new DateTimeEditCtrl();
				this.RepeatEveryEndTime.PageInfo = this.pageInfo;
				this.RepeatEveryEndTime.ID = "RepeatEveryEndTime";
				this.RepeatEveryEndTime.Is10Pt = true;
				this.RepeatEveryEndTime.CssClass = "wrPhraseElement wrScheduleRecurrenceNumericEdit";
				this.RepeatEveryEndTime.Type = "time";
				this.RepeatEveryInputContainer.Controls.Add(this.RepeatEveryEndTime);
            }
		}

		/// <summary>Populates the RelativeDayOfMonth pattern, i.e., "Recur the {position of day} {day options} of every {b} month(s)"</summary>
		/// <param name="groupValue">group_name value of a markup-block to be processed; expected as {DayOfWeek} or {MonthNumber}</param>
		private void MonthlyRelativeDayOfMonthCallback(string groupValue) {
			int defaultvalue = 1;
			if (groupValue == "{DayPosition}") {
				// The option values "first" through "last" are the strings SetWeekOfMonth selects
				// by, so they must stay identical in both places.
				this.MonthlyDayPosition = UIUtilities.BuildSelectCtrl(pageInfo, "MonthlyDayPosition", SelectCssClass, new string[] { "first", "second", "third", "fourth", "last" },
					new string[] { "ScheduleRecurrenceDayPosition1", "ScheduleRecurrenceDayPosition2", "ScheduleRecurrenceDayPosition3", "ScheduleRecurrenceDayPosition4", "ScheduleRecurrenceDayPosition5" }, false);
				this.RelativeDayOfMonthPattern.Controls.Add(this.MonthlyDayPosition);
			} else if (groupValue == "{DayOfWeek}") {
				// The option values here must match the strings produced by SetDayOfWeek. The
				// labels reuse the CalendarDayOfWeek1-7 keys in Sunday-first order, matching the
				// values "sun" through "sat".
				this.MonthlyDayOfWeek = UIUtilities.BuildSelectCtrl(pageInfo, "MonthlyDayOfWeek", SelectCssClass, new string[] { "day", "weekday", "weekendday", "sun", "mon", "tue", "wed", "thu", "fri", "sat" },
					new string[] { "ScheduleRecurrenceDayOfWeekDay", "ScheduleRecurrenceDayOfWeekWeekday", "ScheduleRecurrenceDayOfWeekWeekendDay", "CalendarDayOfWeek1", "CalendarDayOfWeek2", "CalendarDayOfWeek3", "CalendarDayOfWeek4", "CalendarDayOfWeek5", "CalendarDayOfWeek6", "CalendarDayOfWeek7" }, false);
				this.RelativeDayOfMonthPattern.Controls.Add(this.MonthlyDayOfWeek);
			} else if (groupValue == "{MonthNumber}") {
				this.MonthlyRelativeEveryNMonths = new NumericEditCtrl();
				this.MonthlyRelativeEveryNMonths.PageInfo = this.pageInfo;
				this.MonthlyRelativeEveryNMonths.ID = "MonthlyRelativeEveryNMonths";
				this.MonthlyRelativeEveryNMonths.Is10Pt = true;
				this.MonthlyRelativeEveryNMonths.CssClass = "wrPhraseElement wrScheduleRecurrenceNumericEdit";
				this.MonthlyRelativeEveryNMonths.MinValue = 1;
				// The interval is capped at 12 months here, while the specific-day pattern's month
				// interval has no upper bound.
				this.MonthlyRelativeEveryNMonths.MaxValue = 12;
				this.MonthlyRelativeEveryNMonths.Value = defaultvalue;
				this.RelativeDayOfMonthPattern.Controls.Add(this.MonthlyRelativeEveryNMonths);
			}
		}

		/// <summary>Populates theSpecificDayOfYear pattern, i.e., "Every {mm } {dd}"</summary>
		/// <param name="groupValue">group_name value of a markup-block to be processed; expected as {Month} or {DayNumber}</param>
		private void YearlySpecificDayOfYearCallback(string groupValue) {
			int defaultvalue = 1;
			if (groupValue == "{Month}") {
				// The option values are the month numbers as strings, "1" to "12". LoadData
				// selects by SpecificMonthOfYear.ToString(), so the stored value must be a plain
				// 1-based integer.
				this.YearlySpecificMonth = UIUtilities.BuildSelectCtrl(pageInfo, "YearlySpecificMonth", SelectCssClass,
					new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" },
					new string[] {
						"CalendarMonth1",
						"CalendarMonth2",
						"CalendarMonth3",
						"CalendarMonth4",
						"CalendarMonth5",
						"CalendarMonth6",
						"CalendarMonth7",
						"CalendarMonth8",
						"CalendarMonth9",
						"CalendarMonth10",
						"CalendarMonth11",
						"CalendarMonth12" }, false);
				this.SpecificDayOfYearPattern.Controls.Add(this.YearlySpecificMonth);
			} else if (groupValue == "{DayNumber}") {
				this.YearlySpecificDayNumber = new NumericEditCtrl();
				this.YearlySpecificDayNumber.PageInfo = this.pageInfo;
				this.YearlySpecificDayNumber.ID = "YearlySpecificDayNumber";
				this.YearlySpecificDayNumber.Is10Pt = true;
				this.YearlySpecificDayNumber.CssClass = "wrPhraseElement wrScheduleRecurrenceNumericEdit";
				this.YearlySpecificDayNumber.MinValue = 1;
				this.YearlySpecificDayNumber.MaxValue = 31;
				this.YearlySpecificDayNumber.Value = defaultvalue;
				this.SpecificDayOfYearPattern.Controls.Add(this.YearlySpecificDayNumber);
			}
		}

		/// <summary>Populates the RelativeDayOfYear pattern, i.e., "Recur the {position of day} {day options} of {mm }"</summary>
		/// <param name="groupValue">group_name value of a markup-block to be processed; expected as {DayOfWeek} or {Month}</param>
		private void YearlyRelativeDayOfYearCallback(string groupValue) {
			// This callback has no numeric field, so it does not declare a default value; all
			// three parts are selects.
			if (groupValue == "{DayPosition}") {
				this.YearlyRelativeDayPosition = UIUtilities.BuildSelectCtrl(pageInfo, "YearlyRelativeDayPosition", SelectCssClass, new string[] { "first", "second", "third", "fourth", "last" },
					new string[] { "ScheduleRecurrenceDayPosition1", "ScheduleRecurrenceDayPosition2", "ScheduleRecurrenceDayPosition3", "ScheduleRecurrenceDayPosition4", "ScheduleRecurrenceDayPosition5" }, false);
				this.RelativeDayOfYearPattern.Controls.Add(this.YearlyRelativeDayPosition);
			} else if (groupValue == "{DayOfWeek}") {
				this.YearlyRelativeDayOfWeek = UIUtilities.BuildSelectCtrl(pageInfo, "YearlyRelativeDayOfWeek", SelectCssClass, new string[] { "day", "weekday", "weekendday", "sun", "mon", "tue", "wed", "thu", "fri", "sat" },
					new string[] { "ScheduleRecurrenceDayOfWeekDay", "ScheduleRecurrenceDayOfWeekWeekday", "ScheduleRecurrenceDayOfWeekWeekendDay", "CalendarDayOfWeek1", "CalendarDayOfWeek2", "CalendarDayOfWeek3", "CalendarDayOfWeek4", "CalendarDayOfWeek5", "CalendarDayOfWeek6", "CalendarDayOfWeek7" }, false);
				this.RelativeDayOfYearPattern.Controls.Add(this.YearlyRelativeDayOfWeek);
			} else if (groupValue == "{Month}") {
				// This list is identical to YearlySpecificMonth but separate, because each pattern
				// needs its own select with a distinct ID.
				this.YearlyRelativeMonth = UIUtilities.BuildSelectCtrl(pageInfo, "YearlyRelativeMonth", SelectCssClass,
					new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" },
					new string[] {
						"CalendarMonth1",
						"CalendarMonth2",
						"CalendarMonth3",
						"CalendarMonth4",
						"CalendarMonth5",
						"CalendarMonth6",
						"CalendarMonth7",
						"CalendarMonth8",
						"CalendarMonth9",
						"CalendarMonth10",
						"CalendarMonth11",
						"CalendarMonth12" }, false);
				this.RelativeDayOfYearPattern.Controls.Add(this.YearlyRelativeMonth);
			}
		}

		/// <summary>Populates the Occurrence end range pattern, i.e., "That first ended after {n} occurrence{s}"</summary>
		/// <param name="groupValue">group_name value of a markup-block to be processed; expected as {OccurrenceNumber}</param>
		private void RangeOccurrenceCallback(string groupValue) {
			int defaultvalue = 1;
			if (groupValue == "{OccurrenceNumber}") {
				this.RangeOccurrenceNumber = new NumericEditCtrl();
				this.RangeOccurrenceNumber.PageInfo = this.pageInfo;
				this.RangeOccurrenceNumber.ID = "RangeOccurrenceNumber";
				this.RangeOccurrenceNumber.Is10Pt = true;
				this.RangeOccurrenceNumber.CssClass = "wrPhraseElement wrScheduleRecurrenceNumericEdit";
				this.RangeOccurrenceNumber.MinValue = 1;
				this.RangeOccurrenceNumber.Value = defaultvalue;
				this.EndAfterOccurrenceRange.Controls.Add(this.RangeOccurrenceNumber);
			}
		}

		/// <summary>Populates the Date end range pattern, i.e., "That ends by {date}"</summary>
		/// <param name="groupValue">group_name value of a markup-block to be processed; expected as {EndDate}</param>
		private void RangeDateCallback(string groupValue) {
			if (groupValue == "{EndDate}") {
				this.RangeEndDate = new DateTimeEditCtrl();
				this.RangeEndDate.PageInfo = this.pageInfo;
				this.RangeEndDate.ID = "RangeEndDate";
				this.RangeEndDate.Is10Pt = true;
				this.RangeEndDate.Type = "date";
				this.RangeEndDate.CssClass = "wrScheduleDateTime";
				this.EndAfterDateRange.Controls.Add(this.RangeEndDate);
			}
		}

		/// <summary>Load data in SchedulerJob object into UI input controls</summary>
		private void LoadData() {
			// Calculate DDs based on reports selected
			this.ExportTypeDD.Value = Utilities.GetExportTypeText(pageInfo.ReportObjectFactory.Active.ExecExportType);
			// The password row is shown only when the export type is Excel or PDF. It is decided
			// from the active report's export type before the job-specific value is set below, and
			// it is not re-evaluated after that.
			this.ScheduleNamePasswordWrapper.Style.Add("display", this.ExportTypeDD.Value == Utilities.GetExportTypeText(wrExportType.Excel) || this.ExportTypeDD.Value == Utilities.GetExportTypeText(wrExportType.PDF) ? "" : "none");
			
			// Everything below needs an existing job. New schedules keep the defaults created in
			// Page_Load.
			if (schedulerJob == null) {
				return;
			}

			// Load SchedulerJob object
			WebReports.Api.Scheduler.ReportScheduleInfo info = schedulerJob.ScheduleInfo;

			// Only cache and ETL jobs change the layout; other job types keep the full dialog.
			switch (info.SchedulerJobType) {
				case WebReports.Api.wrSchedulerJobType.CacheReport:
					SetCacheLayout();
					break;

				case WebReports.Api.wrSchedulerJobType.ETL:
					SetEtlLayout();
					break;
			}

			// Underscores in the zone name are shown as spaces; for example, "America/New_York" is
			// displayed as "America/New York".
			ScheduleTimeZoneMsg.InnerHtml = string.Format(pageInfo.LanguageDict.GetInfo("ScheduleRecurrenceTimeZone").Html, info.ClientTimeZoneName.Replace('_', ' '));
			AlertSmall.Visible = true;
			// Load name
			ScheduleNameInput.Value = info.ScheduleName;

            // Jobs other than Report and Batch are fixed to CSV, regardless of the report's own
            // export type.
            if (info.SchedulerJobType != wrSchedulerJobType.Report && info.SchedulerJobType != wrSchedulerJobType.Batch) {
                ExportTypeDD.Value = "csv";
            } else {

                // Load export type
                switch (pageInfo.ReportObjectFactory.Active.ExecExportType) {
                    case wrExportType.HTML:
                        ExportTypeDD.Value = "html";
                        break;

                    case wrExportType.PDF:
                        ExportTypeDD.Value = "pdf";
                        break;

                    case wrExportType.Excel:
                        ExportTypeDD.Value = "excel";
                        break;

                    case wrExportType.Rtf:
                    case wrExportType.Word: // the wizard's "rtf" is saved as Word (ScheduleReportSupport.GetExportTypeFromString)
                        ExportTypeDD.Value = "rtf";
                        break;

                    case wrExportType.Csv:
                        ExportTypeDD.Value = "csv";
                        break;
                }
            }

            // Handle visibility value
            if (schedulerJob.CanUserEditCacheSchedule(pageInfo.SetupData.General.CacheVisibilityLevel)) {
                CacheVisibilityTb.Visible = false;
            } else {
                CacheVisibilityDD.Visible = false;
                switch (info.CacheVisibility) {
                    case wrCacheVisibility.Company:
                        CacheVisibilityTb.InnerText = pageInfo.LanguageDict.GetInfo("CacheVisibilityCompany").Html;
                        break;
                    case wrCacheVisibility.Global:
                        CacheVisibilityTb.InnerText = pageInfo.LanguageDict.GetInfo("CacheVisibilityGlobal").Html;
                        break;
                    case wrCacheVisibility.User:
                        CacheVisibilityTb.InnerText = pageInfo.LanguageDict.GetInfo("CacheVisibilityUser").Html;
                        break;
                }
            }

            // For an enum, GetHashCode returns its underlying integer, so this matches the (int)
            // values used for the dropdown items.
            CacheVisibilityDD.Value = info.CacheVisibility.GetHashCode().ToString();

            // Load password and confirmation
            this.SchedulePassword.Value = info.Password;
			this.ScheduleConfirmPassword.Value = info.Password;

			// Load immediate mode
			this.ExecuteImmediatelyCB.Checked = info.IsImmediate;

			// This stays 0, so idx in the weekly branch is 0 and checkbox 1 reads IsDayOfWeek[0].
			// With dayNumber 2, checkbox 1 would read index 2 and checkbox 6 would wrap to (2 + 5)
			// % 7 = 0.
			int dayNumber = 0;

			// Load date time
			if (!info.IsImmediate) {
				this.ScheduleTime.TimeValue = new TimeSpan(info.ScheduleTime.Hour, info.ScheduleTime.Minute, info.ScheduleTime.Second);
			}

			this.RepeatEveryCB.Checked = info.RepeatEvery;
			// The repeat controls keep their defaults (1 h, 0 min) when repeating is off. The end
			// time is truncated to hour and minute.
			if (info.RepeatEvery) {
				this.RepeatEveryHours.Value = info.RepeatEveryHours;
				this.RepeatEveryMinutes.Value = info.RepeatEveryMinutes;
				this.RepeatEveryEndTime.TimeValue = new TimeSpan(info.RepeatEveryEndTime.Hour, info.RepeatEveryEndTime.Minute, 0);
			}


			// Start off with container hidden; check which of the recurrence patterns are specified, hide the others and show the right interface pattern
			this.OnceContainer.Style["display"] = "none";
			this.OnceRB.Checked = false;
			this.DailyRB.Checked = false;
			this.WeeklyRB.Checked = false;
			this.MonthlyRB.Checked = false;
			this.YearlyRB.Checked = false;
			switch (info.RecurrencePattern) {
				case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrencePatternType.Once:
					this.OnceRB.Checked = true;
					this.OnceContainer.Style.Remove("display");
						// The downcast relies on RecurrencePattern agreeing with the concrete
						// subclass of info; a mismatch throws InvalidCastException. The same holds
						// for each case below.
						WebReports.Api.Scheduler.ReportScheduleInfoOnce onceReport = (WebReports.Api.Scheduler.ReportScheduleInfoOnce)info;
						switch (onceReport.OncePattern) {
							// A manual once-job has no date, so the date control keeps its
							// default.
							case WebReports.Api.Scheduler.ReportScheduleInfo.OncePatternType.Manual:
								break;

							case WebReports.Api.Scheduler.ReportScheduleInfo.OncePatternType.Date:
								this.OnceDate.Value = onceReport.OnceSpecificDate.ToDateTimeUnspecified();
								break;

						}
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrencePatternType.Daily:
					this.DailyRB.Checked = true;
					this.DailyContainer.Style.Remove("display");
						WebReports.Api.Scheduler.ReportScheduleInfoDaily dailyReport = (WebReports.Api.Scheduler.ReportScheduleInfoDaily)info;
						this.DailyEveryNDaysRB.Checked = false;
						this.DailyEveryWeekdayRB.Checked = false;
						switch (dailyReport.DailyPattern) {
							case WebReports.Api.Scheduler.ReportScheduleInfo.DailyPatternType.EveryDayOrNDays:
								this.DailyEveryNDaysRB.Checked = true;
								this.DailyEveryNDays.Value = dailyReport.EveryNDays;
								break;

							case WebReports.Api.Scheduler.ReportScheduleInfo.DailyPatternType.Weekday:
								this.DailyEveryWeekdayRB.Checked = true;
								break;

						}
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrencePatternType.Weekly:
					this.WeeklyRB.Checked = true;
					this.WeeklyContainer.Style.Remove("display");
						WebReports.Api.Scheduler.ReportScheduleInfoWeekly weeklyReport = (WebReports.Api.Scheduler.ReportScheduleInfoWeekly)info;
						int idx = dayNumber >= 0 ? dayNumber : dayNumber + 7;
						this.WeeklyEveryNWeeks.Value = weeklyReport.EveryNWeeks;
						// IsDayOfWeek must hold at least 7 entries. The modulo keeps every index
						// within 0-6 for any idx from 0 to 6.
						this.DayOfWeek1CB.Checked = weeklyReport.IsDayOfWeek[(idx + 0) % 7];
						this.DayOfWeek2CB.Checked = weeklyReport.IsDayOfWeek[(idx + 1) % 7];
						this.DayOfWeek3CB.Checked = weeklyReport.IsDayOfWeek[(idx + 2) % 7];
						this.DayOfWeek4CB.Checked = weeklyReport.IsDayOfWeek[(idx + 3) % 7];
						this.DayOfWeek5CB.Checked = weeklyReport.IsDayOfWeek[(idx + 4) % 7];
						this.DayOfWeek6CB.Checked = weeklyReport.IsDayOfWeek[(idx + 5) % 7];
						this.DayOfWeek7CB.Checked = weeklyReport.IsDayOfWeek[(idx + 6) % 7];
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrencePatternType.Monthly:
					this.MonthlyRB.Checked = true;
					this.MonthlyContainer.Style.Remove("display");
						WebReports.Api.Scheduler.ReportScheduleInfoMonthly monthlyReport = (WebReports.Api.Scheduler.ReportScheduleInfoMonthly)info;
						this.SpecificDayOfMonthRB.Checked = false;
						this.RelativeDayOfMonthRB.Checked = false;
						switch (monthlyReport.MonthlyPattern) {
							case WebReports.Api.Scheduler.ReportScheduleInfo.MonthlyPatternType.SpecificDayOfMonth:
								this.SpecificDayOfMonthRB.Checked = true;
								this.MonthlySpecificDayNumber.Value = monthlyReport.SpecificDayOfMonth;
								this.MonthlySpecificEveryNMonths.Value = monthlyReport.SpecificEveryNMonths;
								break;

							case WebReports.Api.Scheduler.ReportScheduleInfo.MonthlyPatternType.RelativeDayOfMonth:
								this.RelativeDayOfMonthRB.Checked = true;
								SetWeekOfMonth(this.MonthlyDayPosition, monthlyReport.RelativeWeekOfMonth);
								SetDayOfWeek(this.MonthlyDayOfWeek, monthlyReport.RelativeDayOfWeek);
								this.MonthlyRelativeEveryNMonths.Value = monthlyReport.RelativeEveryNMonths;
								break;
						}
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrencePatternType.Yearly:
					this.YearlyRB.Checked = true;
					this.YearlyContainer.Style.Remove("display");
						WebReports.Api.Scheduler.ReportScheduleInfoYearly yearlyReport = (WebReports.Api.Scheduler.ReportScheduleInfoYearly)info;
						this.SpecificDayOfYearRB.Checked = false;
						this.RelativeDayOfYearRB.Checked = false;
						switch (yearlyReport.YearlyPattern) {
							case WebReports.Api.Scheduler.ReportScheduleInfo.YearlyPatternType.SpecificDayOfYear:
								this.SpecificDayOfYearRB.Checked = true;
								this.SetSelectedValue(this.YearlySpecificMonth, yearlyReport.SpecificMonthOfYear.ToString());
								this.YearlySpecificDayNumber.Value = yearlyReport.SpecificDayOfMonth;
								break;

							case WebReports.Api.Scheduler.ReportScheduleInfo.YearlyPatternType.RelativeDayOfYear:
								this.RelativeDayOfYearRB.Checked = true;
								this.SetWeekOfMonth(this.YearlyRelativeDayPosition, yearlyReport.RelativeWeekOfMonth);
								this.SetDayOfWeek(this.YearlyRelativeDayOfWeek, yearlyReport.RelativeDayOfWeek);
								this.SetSelectedValue(this.YearlyRelativeMonth, yearlyReport.RelativeMonthOfYear.ToString());
								break;
						}
					break;
			}

			// Setup range
			RangeStartDate.Value = info.RangeStartDate.ToDateTimeUnspecified();
			// All range buttons are cleared first so that only the stored range type ends up
			// checked. This also overrides the preselection made when the no-end option is hidden.
			RangeNoEndRB.Checked = false;
			RangeEndNOccurencesRB.Checked = false;
			RangeEndDateRB.Checked = false;
			switch (info.RecurrenceRange) {
				case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrenceRangeType.NoEndDate:
					RangeNoEndRB.Checked = true;
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrenceRangeType.OccurrenceCount:
					RangeEndNOccurencesRB.Checked = true;
					RangeOccurrenceNumber.Value = info.RangeNOccurences;
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrenceRangeType.EndDate:
					RangeEndDateRB.Checked = true;
					RangeEndDate.Value = info.RangeEndDate.ToDateTimeUnspecified();
					break;
			}

			// The job type is written to a hidden field so that client script can read it; it
			// holds the enum name, such as "ETL".
			JobType.Value = info.SchedulerJobType.ToString();
		}

		/// <summary>Sets a select boxes selected value, based on a specified week of month type value</summary>
		/// <param name="select">Select control to be set/changed</param>
		/// <param name="weekOfMonth">An option representing week of month</param>
		private void SetWeekOfMonth(HtmlGenericControl select, WebReports.Api.Scheduler.ReportScheduleInfo.WeekOfMonthType weekOfMonth) {
			// An unmapped enum value leaves selectedValue null, and the select keeps its first
			// option.
			string selectedValue = null;
			switch (weekOfMonth) {
				case WebReports.Api.Scheduler.ReportScheduleInfo.WeekOfMonthType.First:
					selectedValue = "first";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.WeekOfMonthType.Second:
					selectedValue = "second";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.WeekOfMonthType.Third:
					selectedValue = "third";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.WeekOfMonthType.Fourth:
					selectedValue = "fourth";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.WeekOfMonthType.Last:
					selectedValue = "last";
					break;
			}
			if (selectedValue != null) {
				this.SetSelectedValue(select, selectedValue);
			}
		}

		/// <summary>Sets a select boxes selected value, based on a specified day of week value</summary>
		/// <param name="select">Select control to be set/changed</param>
		/// <param name="dayOfWeek">An option representing day of week</param>
		private void SetDayOfWeek(HtmlGenericControl select, WebReports.Api.Scheduler.ReportScheduleInfo.DayOfWeekType dayOfWeek) {
			string selectedValue = null;
			switch (dayOfWeek) {
				case WebReports.Api.Scheduler.ReportScheduleInfo.DayOfWeekType.Day:
					selectedValue = "day";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.DayOfWeekType.Weekday:
					selectedValue = "weekday";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.DayOfWeekType.Weekendday:
					selectedValue = "weekendday";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.DayOfWeekType.Sunday:
					selectedValue = "sun";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.DayOfWeekType.Monday:
					selectedValue = "mon";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.DayOfWeekType.Tuesday:
					selectedValue = "tue";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.DayOfWeekType.Wednesday:
					selectedValue = "wed";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.DayOfWeekType.Thursday:
					selectedValue = "thu";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.DayOfWeekType.Friday:
					selectedValue = "fri";
					break;

				case WebReports.Api.Scheduler.ReportScheduleInfo.DayOfWeekType.Saturday:
					selectedValue = "sat";
					break;
			}
			if (selectedValue != null) {
				this.SetSelectedValue(select, selectedValue);
			}
		}

		/// <summary>Set a HtmlGenericControl element's selected markup state, based on a given option value</summary>
		/// <param name="select">Select control to be set/changed</param>
		/// <param name="value">Option value to be compared against</param>
		private void SetSelectedValue(HtmlGenericControl select, string value) {
			// The first option whose value matches is selected. If none matches, nothing is
			// marked, and earlier "selected" attributes are never cleared, so this should be
			// called once per select.
			foreach (HtmlGenericControl c2 in select.Controls) {
				if (c2.Attributes["value"] == value) {
					c2.Attributes["selected"] = "selected";
					break;
				}
			}
		}

		/// <summary>Sets the label and the tooltip depending on the password requirement</summary>
		private void SetPasswordRequirement() {
			// An empty or whitespace requirement means the password is optional: the "required"
			// label is hidden and no tooltip is set. Otherwise the "optional" label is hidden
			// instead.
			if (string.IsNullOrWhiteSpace(pageInfo.SetupData.General.PasswordRequirement)) {
				SchedulePasswordRequiredLbl.Visible = false;
				return;
			}

			SchedulePasswordOptionalLbl.Visible = false;

			// Initialize variables for the password count
			int upperCount = 0;
			int lowerCount = 0;
			int numberCount = 0;
			int totalCount = 0;
			string phrase = pageInfo.SetupData.General.PasswordRequirement;

			// Count all the upper cases, lower cases, numbers and total lengths
			for (int i = 0; i < phrase.Length; i++) {
				switch (phrase[i]) {
					case 'A':
						upperCount++;
						break;

					case 'a':
						lowerCount++;
						break;

					case 'n':
						numberCount++;
						break;

					default:
						// Any other character goes through TryParse, which writes 0 when it fails.
						// Only the last such character counts, and a non-digit placed after the
						// length digit resets the length to 0. Because a single character is
						// parsed, the length can be at most 9.
						int.TryParse(phrase[i].ToString(), out totalCount);
						break;
				}
			}

			// Put all the numbers into a string
			StringBuilder stringHTML = new StringBuilder("");

			// Append text based on each number sepcified
			if (totalCount > 0) {
				stringHTML.AppendLine(string.Format(pageInfo.LanguageDict.GetInfo("ScheduleRecurrencePwdMinChars").Html, totalCount));
			}

			if (lowerCount > 0) {
				stringHTML.AppendLine(string.Format(pageInfo.LanguageDict.GetInfo("ScheduleRecurrencePwdMinLowerCase").Html, lowerCount));
			}

			if (upperCount > 0) {
				stringHTML.AppendLine(string.Format(pageInfo.LanguageDict.GetInfo("ScheduleRecurrencePwdMinUpperCase").Html, upperCount));
			}

			if (numberCount > 0) {
				stringHTML.AppendLine(string.Format(pageInfo.LanguageDict.GetInfo("ScheduleRecurrencePwdMinNumbers").Html, numberCount));
			}

			// Set the tooltip if there is a password requirement
			if (stringHTML.Length > 0) {
				// Both inserts go at index 0, so the "requires" heading ends up first, followed by
				// a newline and then the lines built above.
				stringHTML.Insert(0, Environment.NewLine);
				stringHTML.Insert(0, pageInfo.LanguageDict.GetInfo("ScheduleRecurrencePwdRequires").Html);
				this.SchedulePassword.Attributes["title"] = stringHTML.ToString();
				// The same text is also stored in data-data, presumably for the registered script
				// to read.
				this.SchedulePassword.Attributes["data-data"] = stringHTML.ToString();
			}
		}

		/// <summary>Returns a listitem with the given language ID and engID, not selected.</summary>
		/// <param name="langID">The languages ID</param>
		/// <param name="engId">The value to be placed into the value.</param>
		/// <returns>The populated list item with the given english ID.</returns>
		private ListItem GetListItem(string langId, string engId) {
			return GetListItem(langId, engId, false);
		}

		/// <summary>Returns a listitem with the given language ID and engID. Also takes in whether or not it should be seleted.</summary>
		/// <param name="langID">The languages ID</param>
		/// <param name="engId">The value to be placed into the value.</param>
		/// <returns>The populated list item with the given english ID.</returns>
		private ListItem GetListItem(string langId, string engId, bool setSelected) {
			// The visible text comes from the language entry, and the value is the
			// language-neutral ID. A title attribute is added only when the entry has a tooltip.
			LanguageInfo li = pageInfo.LanguageDict.GetInfo(langId);
			ListItem tmp = new ListItem(li.Html, engId);
			if (!string.IsNullOrEmpty(li.Tooltip)) {
				tmp.Attributes["Title"] = li.Tooltip;
			}
			tmp.Selected = setSelected;
			return tmp;
		}
	}
}
