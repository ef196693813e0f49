using System;
using System.Text;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using Infragistics.WebUI.Shared;
using Infragistics.WebUI.CalcEngine;
using Infragistics.WebUI.UltraWebCalcManager.Design;

namespace Infragistics.WebUI.UltraWebCalcManager
{
    /// <summary>
    /// An Infragistics ASP.NET Control providing access to Excel-like calculations.
    /// </summary>
    [DefaultProperty("CalcFrequency")]
    [DefaultEvent("ValueDirted")]
    [ProvideProperty("CalcSettings", typeof(Control))]
    [ToolboxData("<{0}:UltraWebCalcManager runat='server'></{0}:UltraWebCalcManager>")]
    [Designer("Infragistics.WebUI.UltraWebCalcManager.Design.UltraWebCalcManagerDesigner, Fensarix.WebUI.UltraWebCalcManager.v11.1.Design, Version=11.1.20111.2178, Culture=neutral")]
    [Infragistics.WebUI.Design.IntellisenseTargetNamespaceAttribute("http://schemas.infragistics.com/ASPNET/WebControls/UltraWebCalcManager")]
    [System.Web.UI.ParseChildren(true)]
    [PersistChildren(false)]
    public class UltraWebCalcManager : System.Web.UI.Control, IUltraLicensedComponent, IUltraCalcManager, IExtenderProvider, IDesignInfo
    {
        #region Event IDs, Fields, Delegates, Nested Classes, etc.

        private static readonly Object EVENT_CALCULATIONSCOMPLETED = new Object();
        private static readonly Object EVENT_FORMULASYNTAXERROR = new Object();
        private static readonly Object EVENT_FORMULAREFERENCEERROR = new Object();
        private static readonly Object EVENT_FORMULACALCULATIONERROR = new Object();
        private static readonly Object EVENT_FORMULACIRCULARITYERROR = new Object();

        private static readonly Object EVENT_VALUEDIRTIED = new Object();
        private static readonly Object EVENT_CALCENGINEDIRTYVALUE = new Object();
        private static readonly Object EVENT_CALCENGINERECALCVALUE = new Object();
        private static readonly Object EVENT_FORMATVALUE = new Object();
        private static readonly Object EVENT_PARSEVALUE = new Object();
        private static readonly Object EVENT_NAMEDREFERENCERESULTCHANGED = new Object();

        private bool isCalcDirty = true;
        private CalcFrequency calcFrequency = CalcFrequency.Synchronous;

        private static readonly string NamedReferencesAllCategoryName = SR.GetString( "NamedReference_Category_All" );
        private static readonly string NamedReferencesUnassignedCategoryName = SR.GetString( "NamedReference_Category_Unassigned" );

        private static char[] invalidReferenceNameCharacters = null;

        internal bool initializing = false;

        private const int DEFAULT_AsynchronousCalcInterval = 500;
        private const int DEFAULT_AsynchronousCalcDuration = 100;

        internal bool isDisposing = false;
        private int calcSuspended = 0;
        private readonly int DEFAULT_TicksPerMilli = 10000;

        private IContainer containingControl = null;

        internal ArrayList calcSettingsRemovalMap = null;

        private CalcSettingsCollection calcSettingsCollection = null;

        internal ArrayList removalMap = null;

        private bool isLoaded = false;

        private CalcManagerEventManager eventManager = null;

        // Delegate to handle asynchronous calls to CreateCalcReferenceProxy()
        private delegate void DelayCreateCalcReferenceProxyEventHandler(CalcSettings calcSettings);

        private UltraCalcEngine calcEngine = null;

        // private singleton NamedReferences collection
        private NamedReferencesCollection namedReferences = null;

        // participants of this control
        private Hashtable calcParticipants = null;
        private bool reCalcInProgress = false;

        //Comparer to sort the reference node displaying reference within the selector.
        private RefNodeComparer refNodeComparer = null;

        // comparer to sort collection
        private FunctionComparer functionComparer = null;

        // Maps the formulas (and not the errors) so we can see if the
        // circularity event is raised for the same formula more than once.
        //
        private Hashtable circularityFormulasTable = null;

        internal ArrayList referencesForDeferredFormulaCompilation = null;

        private Infragistics.WebUI.Shared.UltraLicense license = null;

        #endregion // Event IDs, Fields, Delegates, Nested Classes, etc.

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the UltraCalcManager control. 
        /// </summary>
        public UltraWebCalcManager() : base()
        {
            try
            {
                // A missing licence file is tolerated and leaves license null. Other validation
                // failures propagate out of the constructor.
                this.license = LicenseManager.Validate(typeof(UltraWebCalcManager), this) as Infragistics.WebUI.Shared.UltraLicense;
            }
            catch (System.IO.FileNotFoundException)
            {
            }
            // Stays true until OnInit completes, and Dispose also clears it.
            this.initializing = true;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="UltraWebCalcManager" />.
        /// </summary>
        public UltraWebCalcManager( System.ComponentModel.IContainer calcContainer ) : this()
        {
            // add this instance to the calcContainer
            //
            if (calcContainer != null)
            {
                calcContainer.Add(this);
            }
        }

        #endregion // Constructor

        /// <summary>
        /// Performs cleanup. Called by framework, should not be called directly.
        /// </summary>
        public override void Dispose()
        {
            // The disposing flag is set first, so recalcs triggered during cleanup are skipped by
            // ReCalcInternal.
            this.isDisposing = true;
            this.initializing = false;
            if (this.license != null)
            {
                this.license.Dispose();
                this.license = null;
            }

            // Only unhooks the engine events. The engine field stays set.
            DisposeCalcEngine();

            // Clear all Controls pointers to their CalcManager
            if (this.calcSettingsCollection != null)
            {
                // Controls are copied out first, because SetCalcSettings removes entries from the
                // collection being enumerated.
                ArrayList controls = new ArrayList(this.calcSettingsCollection.Count);
                foreach (CalcSettings setting in this.calcSettingsCollection)
                {
                    if (setting.control != null)
                        controls.Add(setting.control);
                }
                foreach (Control ctrl in controls)
                    SetCalcSettings(ctrl, null);
            }

            if (this.calcParticipants != null)
            {
                ICollection c = calcParticipants.Keys;
                // Keys are copied so the loop does not enumerate the Hashtable while participants
                // react to losing their manager.
                ArrayList keys = new ArrayList(c.Count);
                foreach (string str in c)
                    keys.Add(str);
                foreach (string key in keys)
                {
					// Since CalcManager is a read-only, we need to use the CalcManager
					// property on IUltraCalcParticipant interface.
					//
					((IUltraCalcParticipant)this.CalcParticipants[key]).CalcManager = null;
                }
            }

            base.Dispose();

        }

        #region Design Time Only

        #region About

        /// <summary>
        /// About
        /// </summary>
		[LocalizedCategory("LC_Design")]
        [LocalizedDescription("LD_UltraWebCalcManager_P_AboutGetReturn")]
		[Editor("Infragistics.WebUI.Shared.AboutDialogEditor, Fensarix.WebUI.Design.v11.1, Version=11.1.20111.2178, Culture=neutral", typeof(UITypeEditor))]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignOnlyAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ParenthesizePropertyName(true)]
		public System.Object About 
		{
			get	{ return null; }
		}

		#endregion //About

        #endregion // Design Time Only

        #region CalcManager Implementation

        #region CalcEngine

        [EditorBrowsable(EditorBrowsableState.Never), 
        Browsable(false), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal UltraCalcEngine CalcEngine
        {
            get
            {
                // The engine is created on first use, and its events are hooked at that point.
                if ( null == this.calcEngine ) {
                    CreateCalcEngine();
                }
                return this.calcEngine;
            }
        }

        #endregion // CalcEngine

        #region CalcFrequency

        /// <summary>
        /// Controls the recalculation of changed references within the control.
        /// </summary>
        /// <value>
        /// Possible values are:
        /// <list type="table">
        /// <listheader>
        /// <term>ENUM Value</term>
        /// <description>UltraCalcManager Instance</description>
        /// </listheader>
        /// <item>
        /// <term>Synchronous</term>
        /// <description>Recalculations happen automatically after each referenced 
        /// value is changed. (Default)</description>
        /// </item>
        /// <item>
        /// <term>Manual</term>
        /// <description>Recalculations only happen when the ReCalc(...) method is invoked.
        /// </description>
        /// </item>
        /// </list>
        /// </value>
        /// <remarks>
        /// <p class="note">
        /// <B>Note:</B> Setting the value to Default selects Synchronous; any other value is ignored.
        /// </p>
        /// </remarks>
        /// <seealso cref="ReCalc()"/>
        [Browsable(false), 
        DefaultValue(CalcFrequency.Synchronous), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), 
        PersistenceMode(PersistenceMode.Attribute)]
        [LocalizedDescription("LD_UltraCalcManager_P_CalcFrequency")]
		[LocalizedCategory("LC_Behavior")]
        public CalcFrequency CalcFrequency
        {
            get
            {
                return this.calcFrequency;
            }
            set
            {
                // Default is normalised to Synchronous. Any value other than Synchronous or Manual
                // is ignored without error.
                if (value == CalcFrequency.Default)
                    value = CalcFrequency.Synchronous;

                if (value == CalcFrequency.Synchronous || value == CalcFrequency.Manual)
                {
                    // Changing the mode triggers an immediate check, so switching back to
                    // Synchronous with pending dirt recalculates at once.
                    if (this.calcFrequency != value)
                    {
                        this.calcFrequency = value;
                        VerifyReCalc();
                    }
                }
            }
        }

        #endregion // CalcFrequency

        internal Hashtable CalcParticipants
        {
            get
            {
                if (this.calcParticipants == null)
                    this.calcParticipants = new Hashtable();

                return this.calcParticipants;
            }
        }

        /// <summary>
        /// Evaluates the formula provided and returns the result.
        /// Used to evaluate ad-hoc formulas.
        /// </summary>
        /// <param name="formula">A string to be evaluated in the current calculation context.</param>
        /// <returns>The result of evaluating the formula.</returns>
        /// <seealso cref="IUltraCalcReference"/>
        /// <seealso cref="SetCalcSettings(Control, CalcSettings)"/>
        public UltraCalcValue Calculate(string formula)
        {
            return this.CalcEngine.CalculateFormula(this, formula);
        }

        private Hashtable CircularityFormulasTable
        {
            get
            {
                if (this.circularityFormulasTable == null)
                    this.circularityFormulasTable = new Hashtable();

                return this.circularityFormulasTable;
            }
        }

        /// <summary>
        /// ContainingControl - hooks up the container control to the designer.
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        EditorBrowsable(EditorBrowsableState.Never)]
        public IContainer ContainingControl
        {
            get
            {
                return this.containingControl;
            }
            // This setter is needed when manually creating a UltraWebCalcManager at
            // runtime - although in that case it should be a good idea to use the
            // UltraWebCalcManager(IContainer) constructor instead.
            set
            {
                if (value != this.containingControl)
                {
                    this.containingControl = value;
                }
            }
        }

        /// <summary>
        /// Controls whether formulas using the marked columns of the dirtied
        /// rows are recalculated at the end of the transaction. If this property
        /// is true, all formulas using the marked columns of the dirtied rows will be
        /// recalculated at the end of the transaction. If this property is false
        /// then all formulas are recalculated at the end of the transaction. In
        /// either case, formulas using explicit references to dirtied cells will
        /// always be recalculated.
        /// </summary>
        [DefaultValue(true), 
        LocalizedDescription("LD_UltraCalcManager_P_DeferredCalculationsEnabled"), 
        LocalizedCategory("LC_Behavior")]
        public bool DeferredCalculationsEnabled
        {
            get
            {
                return CalcEngine.EnableMarkedColumns;
            }
            set
            {
                if ( value != CalcEngine.EnableMarkedColumns ) {
                    CalcEngine.EnableMarkedColumns = value;
                }
            }
        }

        #region DesignerHost

        /// <summary>
		/// Returns the IDesignerHost interface.
		/// </summary>
        internal IDesignerHost DesignerHost
		{
            get
			{
                if ( this.Site == null )
                    return null;
                return this.Site.GetService( typeof( IDesignerHost ) ) as IDesignerHost;
			}
		}

        #endregion //DesignerHost

        #region EventManager

        /// <summary>
        /// The instance of the CalcManagerEventManager class which exposes 
        /// properties and methods to manage events.
        /// </summary>
        /// <value>An instance of the CalcManagerEventManager class, created on first access.</value>
        [Browsable(false), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CalcManagerEventManager EventManager
        {
            get
            {
                if (this.eventManager == null)
                    this.eventManager = new CalcManagerEventManager(this);

                return this.eventManager;
            }
        }

        #endregion //EventManager

        private FunctionComparer FuncDescriptorComparer
        {
            get
            {
                if (this.functionComparer == null)
                    this.functionComparer = new FunctionComparer();

                return this.functionComparer;
            }
        }

        private static char[] InvalidReferenceNameCharacters
        {
            get
            {
                if (UltraWebCalcManager.invalidReferenceNameCharacters == null)
                {
                    // The array is built lazily without locking. Concurrent first calls only build
                    // identical arrays, so the result is the same.
                    UltraWebCalcManager.invalidReferenceNameCharacters = new char[] { 
                        '(',')', '.', '=', '>', '<', '!', '&', '+', '-', '*', '/', '\\', 
                        '^', '%', ',', '\'', '"', '[', ']', '#', ':', '\t', '\r', '\n' };
                }
                return UltraWebCalcManager.invalidReferenceNameCharacters;
            }
        }

        /// <summary>
        /// This is display text for error messages and must be kept in step with the character
        /// array above.
        /// </summary>
        internal static string InvalidReferenceCharactersString
        {
            get
            {
                return "( ) . = > < ! & + - * / \\ ^ % ' , \" [ ] # : (tab) (return) (line feed)";
            }
        }

        private bool IsCalcSuspended
        {
            get
            {
                return this.calcSuspended > 0;
            }
        }

        private bool IsNotificationProcessingSuspended
        {
            get
            {
                if ( this.calcEngine == null ) 
                    return false;

                return this.calcEngine.IsNotificationProcessingSuspended;
            }
        }

        internal static bool IsValidReferenceName( string referenceName )
        {
            // True when the name contains none of the operator, bracket, quote or line-break
            // characters. A null name throws.
            return -1 == referenceName.IndexOfAny( UltraWebCalcManager.InvalidReferenceNameCharacters );
        }

		Infragistics.WebUI.Shared.UltraLicense IUltraLicensedComponent.License
		{
			get { return this.license; }
		}

        /// <summary>
        /// Scoping collection of NamedReferences for this instance of the UltraCalcManager.
        /// </summary>
        /// <remarks>NamedReferences defined here are not accessible outside this instance.</remarks>
        [LocalizedDescription("LD_UltraCalcManager_P_NamedReferences"),
        LocalizedCategory("LC_Behavior"), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
        NotifyParentProperty(true),
        PersistenceMode(PersistenceMode.InnerProperty)]        
        public NamedReferencesCollection NamedReferences
        {
			get
			{
				if (null == this.namedReferences)
					this.namedReferences = new NamedReferencesCollection(this);
				return this.namedReferences;
			}
			set
			{
				this.namedReferences = value;
			}
        }
        #endregion // CalcManager Implementation

        #region ShouldSerializeNamedReferences
        /// <summary>
        /// Called by IDE to determine if the NamedReferences property should be serialized
        /// </summary>
        /// <returns>True if the NamedReferences should be serialized, False if not</returns>
		[EditorBrowsable( EditorBrowsableState.Never )]
        protected bool ShouldSerializeNamedReferences()
        {
            if ( null == this.namedReferences )
                return false;

            return this.NamedReferences.Count > 0;
        }
        #endregion //ShouldSerializeNamedReferences

        #region ResetNamedReferences
        /// <summary>
        /// Called by IDE to reset (clear) the NamedReferences property
        /// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
        public void ResetNamedReferences()
        {
            if (this.ShouldSerializeNamedReferences())
                this.NamedReferences.Clear();
        }
        #endregion //ResetNamedReferences

        internal ArrayList ReferencesForDeferredFormulaCompilation
        {
            get
            {
                if (this.referencesForDeferredFormulaCompilation == null)
                    this.referencesForDeferredFormulaCompilation = new ArrayList();

                return this.referencesForDeferredFormulaCompilation;
            }
        }

        /// <summary>
        /// The refnode comparer for sorting the referencenodes
        /// </summary>
        private RefNodeComparer RefNodeComparer
        {
            get
            {
                if ( null == this.refNodeComparer )
                    this.refNodeComparer = new RefNodeComparer();
                return this.refNodeComparer;
            }
        }

		/// <summary>
		/// Gets or sets the site of the control. Setting a design time site hooks up the containing control.
		/// </summary>
		public new ISite Site
		{
			get { return base.Site; }
			set
			{
				base.Site = value;

				// In design mode, assigning a site also resolves the container, which then
				// disables runtime recalcs.
				if (value != null && value.DesignMode)
					this.containingControl = this.GetContainingControl();
			}
		}

		bool IExtenderProvider.CanExtend(object extendee)
		{
			if (!(extendee is Control))
				return false;

			// Only the Value (and Formula) of a reference should participate in calculations.
			if (extendee is IUltraCalcReference)
				return false;

			IUltraCalcParticipant ultraCalcParticipant = extendee as IUltraCalcParticipant;
			if (ultraCalcParticipant != null && ultraCalcParticipant.SuppressCalcSettings)
				return false;

			if (extendee is IUltraCalcManager)
				return false;

			return true;
		}

        /// <summary>
        /// Marks all formulas as dirty.
        /// </summary>
        public void DirtyAllFormulas()
		{
			if (this.calcEngine != null)
				this.calcEngine.DirtyAllFormulas();
		}

        /// <summary>
        /// Notifies the UltraCalcManager that the value of a control has changed.
        /// </summary>
        /// <param name="control">The control whose value has changed.</param>
		public void NotifyValueChanged(Control control)
		{
			if (control == null)
				throw new ArgumentNullException(SR.GetString("LE_Exception_8"));

			// Settings are keyed by UniqueID. A control without registered settings is an argument
			// error rather than a silent no-op.
			CalcSettings calcSettings = this.CalcSettingsCollection[control.UniqueID];
			if (calcSettings == null)
				throw new ArgumentException(SR.GetString("LE_Exception_7"), control.UniqueID);

			IUltraCalcReference reference = calcSettings.CalcReferenceProxy;
			// Settings without a reference proxy yet produce no notification.
			if (reference != null)
				((IUltraCalcManager)this).NotifyValueChanged(reference);
		}

		/// <summary>
		/// Called to raise the CalcEngineDirtyValue event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnCalcEngineDirtyValue(UltraCalcReferenceEventArgs e)
		{
            UltraCalcReferenceEventHandler eventDelegate = this.Events[EVENT_CALCENGINEDIRTYVALUE] as UltraCalcReferenceEventHandler;
			if (eventDelegate != null)
			{
				eventDelegate(this, e);
			}
		}

		/// <summary>
		/// Called to raise the CalcEngineRecalcValue event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnCalcEngineRecalcValue(UltraCalcReferenceEventArgs e)
		{
			UltraCalcReferenceEventHandler eventDelegate = (UltraCalcReferenceEventHandler)this.Events[EVENT_CALCENGINERECALCVALUE];
			if (eventDelegate != null)
			{
				eventDelegate(this, e);
			}
		}

		/// <summary>
		/// <para>Called after all calculations are completed.</para> 
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnCalculationsCompleted(EventArgs e)
		{
			// Call the delegate if it is set
			EventHandler eventDelegate = this.Events[EVENT_CALCULATIONSCOMPLETED] as EventHandler;
			if (eventDelegate != null)
				eventDelegate(this, e);
		}


        /// <summary>
        /// Raises the FormatValue event, which lets the handler format a value 
        /// before it is displayed.
        /// </summary>
        /// <param name="e">A <see cref="FormatValueEventArgs"/> that contains the event data.</param>
        protected virtual void OnFormatValue(FormatValueEventArgs e)
        {

            FormatValueEventHandler handler = (FormatValueEventHandler)this.Events[EVENT_FORMATVALUE];
            if (handler != null)
            {
                handler(this, e);
            }
        }

		/// <summary>
		/// <para>Called when an formula calcuation error occurs reference errors are excluded.</para> 
		/// </summary>
		/// <param name="e">A <see cref="FormulaCalculationErrorEventArgs"/> that contains the event data.</param>
		protected virtual void OnFormulaCalculationError(FormulaCalculationErrorEventArgs e)
		{
			// Call the delegate if it is set
			FormulaCalculationErrorEventHandler eventDelegate = (FormulaCalculationErrorEventHandler)this.Events[EVENT_FORMULACALCULATIONERROR];
			if (eventDelegate != null)
				eventDelegate(this, e);
		}

		/// <summary>
		/// <para>Called when a formula contains an circular reference.</para> 
		/// </summary>
		/// <param name="e">A <see cref="FormulaCircularityErrorEventArgs"/> that contains the event data.</param>
		protected virtual void OnFormulaCircularityError(FormulaCircularityErrorEventArgs e)
		{
			// Call the delegate if it is set
			FormulaCircularityErrorEventHandler eventDelegate = (FormulaCircularityErrorEventHandler)this.Events[EVENT_FORMULACIRCULARITYERROR];
			if (eventDelegate != null)
				eventDelegate(this, e);
		}

		/// <summary>
		/// <para>Called when a reference error occurs in a formula.</para>  
		/// </summary>
		/// <param name="e">A <see cref="FormulaCalculationErrorEventArgs"/> that contains the event data.</param>
		protected virtual void OnFormulaReferenceError(FormulaCalculationErrorEventArgs e)
		{
			// Call the delegate if it is set
			FormulaCalculationErrorEventHandler eventDelegate = (FormulaCalculationErrorEventHandler)this.Events[EVENT_FORMULAREFERENCEERROR];
			if (eventDelegate != null)
				eventDelegate(this, e);
		}

		/// <summary>
		/// <para>Called when a syntax error occurs when compiling the formula.</para>   
		/// </summary>
		/// <param name="e">A <see cref="FormulaSyntaxErrorEventArgs"/> that contains the event data.</param>
		protected virtual void OnFormulaSyntaxError(FormulaSyntaxErrorEventArgs e)
		{
			// Call the delegate if it is set
			FormulaSyntaxErrorEventHandler eventDelegate = (FormulaSyntaxErrorEventHandler)this.Events[EVENT_FORMULASYNTAXERROR];
			if (eventDelegate != null)
				eventDelegate(this, e);
		}

        /// <summary>
        /// Raises the Init event and initializes the named references and
        /// calc settings.
        /// </summary>
        /// <param name="args">The EventArgs.</param>
        protected override void OnInit(EventArgs args)
        {
            base.OnInit(args);


            // Now that all controls should be loaded, 
            // We should be able to connect calcSettings 
            // and namesParticipants to their controls
            if ((null != this.namedReferences))
            {
                this.namedReferences.OnInit();
            }

            // Hook components up to their created instances.
            if ( null != this.CalcSettingsCollection )
                this.calcSettingsCollection.OnInit();

            if (this.EnableViewState)
                this.TrackViewState();

            // Init is finished, and the constructor's initializing flag is cleared here.
            this.initializing = false;
        }

        private void MustLoad()
        {
            //connect the NameReferences to their Controls
            if ((null != this.namedReferences))
            {
                this.namedReferences.OnLoad();
            }

            if (this.calcSettingsCollection != null)
                this.calcSettingsCollection.OnLoad();

            isLoaded = true;

        }

        /// <summary>
        /// <para>Called when the control is loaded and ready to be manipulated by the developer.</para>
        /// </summary>
        /// <param name="args">The <see cref="EventArgs"/></param>
        protected override void OnLoad( EventArgs args )
        {
            base.OnLoad( args );

            // MustLoad may already have run from a lookup during init, so it is not repeated.
            if (!this.isLoaded)
            {
                this.MustLoad();
            }



            // When the page loads, iterate through the page looking for any UWG controls that may not be
            // registered with the UWCM so they can be registered with the UWCM
            RegisterWithGrids(this.Page.Controls);
        }


        /// <summary>
        /// <para>Called when a value needs to be parsed.</para> 
        /// </summary>
        /// <param name="e">The <see cref="ParseValueEventArgs"/></param>
        protected virtual void OnParseValue(ParseValueEventArgs e)
        {
            ParseValueEventHandler eventDelegate = (ParseValueEventHandler) this.Events[EVENT_PARSEVALUE];
            if ( null != eventDelegate )
                eventDelegate(this, e);
        }

        private void RegisterWithGrids(ControlCollection controlSet)
        {
            // The count is taken once, so controls added during the walk are not visited. The
            // recursion goes down the whole control tree.
            for (int i = 0, count = controlSet.Count; i < count; i++)
            {
                Control ctrl = controlSet[i];

                Type controlType = ctrl.GetType();
                if (controlType.Name.EndsWith("UltraWebGrid"))
                {
                    PropertyInfo prop = controlType.GetProperty("CalcManager");
                    if (null != prop)
                    {
                        prop.SetValue(ctrl, this, null);
                    }
                }
                if (ctrl.Controls != null && ctrl.Controls.Count > 0)
                {
                    this.RegisterWithGrids(ctrl.Controls);
                }
            }
        }

		#region Private Methods
        /// <summary>
        /// OnLoadViewState
        /// </summary>
        /// <param name="savedState">ControlState</param>
        protected virtual void OnLoadViewState(object savedState)
        {
            // Both parts stay null when the saved state is not a Pair. The calc-settings
            // collection is still told to load, with null in that case.
            object savedNamedRefs = null;
            Pair savedCalcSettings = null;
            
            Pair p = savedState as Pair;
            if (p != null)
            {
                savedNamedRefs = p.First;
                savedCalcSettings = p.Second as Pair;
            }


            // Named-reference state is only applied to a collection that already exists. Saved
            // state for a collection that was never created is dropped.
            if (null != this.namedReferences && null != savedNamedRefs)
            {
                this.namedReferences.OnLoadViewState(savedNamedRefs);
            }

            this.CalcSettingsCollection.OnLoadViewState(savedCalcSettings);
        }

        private Control GetControlFromCalcSettingsHashtableById(string id)
        {
            CalcSettings cs = this.CalcSettingsCollection[id];
            if (cs != null)
                return cs.control;
            return null;
        }
        #endregion //Private Methods

        /// <summary>
        /// Implementation of OnNamedReferenceResultChanged
        /// </summary>
        /// <param name="args">A <see cref="NamedReferenceResultChangedEventArgs"/> that contains the event data.</param>
        protected virtual void OnNamedReferenceResultChanged( NamedReferenceResultChangedEventArgs args  )
        {
            NamedReferenceResultChangedEventHandler handler = (NamedReferenceResultChangedEventHandler)this.Events[ EVENT_NAMEDREFERENCERESULTCHANGED ];
            if ( null != handler )
            {
                handler( this, args );
            }
        }
        /// <summary>
        /// <para>Called when the control saves its view state.</para>
        /// </summary>
        /// <returns>A saveState.
        /// <para>Note: state object must be serializable.</para>
        /// </returns>
        protected virtual object OnSaveViewState()
        {
            // Persist the namedReferences and the other registered participants (and their settings).

            object namedRefsState = null;
            // Returns null only when both collections are absent or return nothing. A null result
            // means the outer Pair's Second slot is null.
            if (this.namedReferences != null)
                namedRefsState = this.namedReferences.OnSaveViewState();

            object calcSettingsState = null;
            if (this.calcSettingsCollection != null)
                calcSettingsState = this.calcSettingsCollection.OnSaveViewState();

            if (namedRefsState != null || calcSettingsState != null)
                return new Pair(namedRefsState, calcSettingsState);

            return null;
        }

        /// <summary>
        /// Invoked when a control should start programmatically tracking changes that 
        /// need to be stored in view state.
        /// </summary>
        /// <param name="oldTrackingState">If state tracking was on or not before.</param>
        /// <remarks>Overriders should be sure to call the base class's event.</remarks>
        protected virtual void OnTrackViewState(bool oldTrackingState)
        {
            base.TrackViewState();

            if (this.namedReferences != null)
                this.namedReferences.OnTrackViewState(oldTrackingState);

            if (this.calcSettingsCollection != null)
                this.calcSettingsCollection.OnTrackViewState(oldTrackingState);
        }

        /// <summary>
        /// <para>Called when a value is dirtied.</para> 
        /// </summary>
        protected virtual void OnValueDirtied(ValueDirtiedEventArgs e)
        {
            // Call the delegate if it is set
            ValueDirtiedEventHandler eventDelegate = (ValueDirtiedEventHandler)this.Events[EVENT_VALUEDIRTIED];
            if (eventDelegate != null)
                eventDelegate(this, e);
        }


        /// <summary>
        /// <para>Forces the recalculation of all cells that have changed since the last calculation.</para> 
        /// </summary>
        /// <seealso cref="CalcFrequency"/>
		public bool ReCalc()
        {
			// Stores and returns the result of the untimed recalc: true means formulas are still
			// dirty.
			this.isCalcDirty = this.ReCalc(true);
			return this.isCalcDirty;
        }

        /// <summary>
        /// <para>Forces the recalculation of all cells that have changed since the last calculation.</para>  
        /// </summary>
        /// <param name="millis">Duration in milliseconds over which to perform recalculations.</param>
		public bool ReCalc(long millis)
        {
            // -1 means no time limit and is passed to the engine unchanged. Any other non-negative
            // value is converted to ticks.
            long ticks = -1;

            // Only -1 is accepted below zero. Values such as -2 are rejected.
            if (millis < -1)
                throw new System.ArgumentOutOfRangeException(SR.GetString("LE_Exception_6"), millis, SR.GetString("LE_Exception_32"));

            if (millis >= 0)
            {
                try
                {
                    // Converts using 10000 ticks per millisecond, so 500 ms becomes 5,000,000
                    // ticks. In an unchecked context a huge value wraps instead of throwing, so
                    // the catch only applies when overflow checking is on.
                    ticks = millis * DEFAULT_TicksPerMilli;
                }
                catch (System.OverflowException)
                {
                    throw new System.ArgumentOutOfRangeException(SR.GetString("LE_Exception_6"), millis, SR.GetString("LE_Exception_33"));
                }
            }

            // While SuspendCalc is active, the previous dirty flag is returned and nothing is
            // calculated.
            if (!IsCalcSuspended)
            {
                this.isCalcDirty = ReCalcInternal(ticks, true);
            }

            return this.isCalcDirty;
        }

        /// <summary>
        /// Overridden to render a highlighted UltraCalcManager placeholder
        /// when in DesignMode.
        /// </summary>
        /// <param name="output">The writer that receives the rendered content.</param>
        protected override void Render( HtmlTextWriter output )
        {
            if ( IsInDesignMode ) {
                output.WriteLine( "<table cellspacing=\"5\" border=\"1\"><tr><td bgcolor=\"palegreen\">" );
                output.WriteLine( "&nbsp;&nbsp;&nbsp;<b>Infragistics UltraCalcManager<sup>TM</sup></b>&nbsp;&nbsp;&nbsp;" );
                output.WriteLine( "</td></tr></table>" );
            }
        }

        /// <summary>
        /// Registers a user defined function with the UltraCalcManager.
        /// </summary>
        /// <param name="userDefinedFunction">An UltraCalcFunction containing the new function definition to be registered.</param>
        public bool RegisterUserDefinedFunction( UltraCalcFunction userDefinedFunction )
        {
            return this.CalcEngine.AddFunction( userDefinedFunction );
        }

        /// <summary>
        /// Registers a library of user defined functions with the UltraCalcManager.
        /// </summary>
        /// <param name="assembly">An Assembly containing class(es) providing
        /// methods with the signature:<br/>
        /// <c>UltraCalcValue FunctionName( UltraCalcValue[] arguments, CalculationContext context )</c><br/>
        /// The class should have an UltraCalcFunctionLibraryAttribute assigned to it whose LibraryName
        /// will appear in the Intellisense tip and whose Category will be used when displaying the description
        /// for a function when the formula has invalid syntax. Each method with the necessary signature 
        /// will be added as a function with the syntax:<br/>
        /// <c>LibraryName.FunctionName( [arguments] )</c><br/>
        /// The method may have an UltraCalcFunctionInfoAttribute assigned to provide an intellisense 
        /// description and optional example. If the method has no UltraCalcFunctionInfoAttribute
        /// associated with it, it will still be usable in formulas but won't be listed in the
        /// FunctionViewer and won't provide intellisense support.
        /// </param>
        /// <remarks>Any methods registered in the library will be exposed as functions within formulas.</remarks>
        public bool RegisterUserDefinedFunctionLibrary( Assembly assembly )
        {
            return this.CalcEngine.AddFunctionLibrary( assembly );
        }

        /// <summary>
        /// <para>Resumes performing recalculations upon references.</para> 
        /// <para>Recalculations occur whenever a reference's value is changed.</para> 
        /// </summary>
        public void ResumeCalc()
        {
            // There is no lower bound. An extra ResumeCalc drives the counter negative, and the
            // next SuspendCalc then does not suspend.
            this.calcSuspended--;
        }

        /// <summary>
        /// <para>Resumes processing of notifications that occur when references are 
        /// marked dirty.</para>  
        /// </summary>
        /// <seealso cref="SuspendNotificationProcessing"/>
        public void ResumeNotificationProcessing(bool dirtyAllFormulas)
        {
            // Checks the field rather than the property, so resuming before any engine exists does
            // nothing, including the paired ResumeCalc.
            if (this.calcEngine != null)
            {
                // Notification processing resumes before calculation is unsuspended, so a resumed
                // recalc sees the re-dirtied formulas.
                calcEngine.ResumeNotificationProcessing(dirtyAllFormulas);
                this.ResumeCalc();
            }
        }

        /// <summary>
        /// <para>Suspends all recalculations upon references.</para> 
        /// <para>Recalculations occur whenever a reference's value is changed.</para> 
        /// </summary>
        /// <remarks>
        /// <p class="body">
        /// Suspend is additive: developer must call ResumeCalc() N times, one for each
        /// call originally made to SuspendCalc()
        /// </p>
        /// </remarks>
        public void SuspendCalc()
        {
            // Suspension is counted: each SuspendCalc needs a matching ResumeCalc before
            // IsCalcSuspended becomes false.
            this.calcSuspended++;
        }

        /// <summary>
        /// <para>Suspends processing of notifications that occur when references are 
        /// marked dirty.</para>  
        /// </summary>
        /// <seealso cref="ResumeNotificationProcessing"/>
        public void SuspendNotificationProcessing()
        {
            // Reading CalcEngine creates the engine if needed, so this branch always runs. The
            // calc suspend is paired so that resuming undoes both.
            if ( this.CalcEngine != null ) {
                this.CalcEngine.SuspendNotificationProcessing();                
                this.SuspendCalc();
            }
        }
        #region IUltraCalcManager

        #region PerformAction
        object IUltraCalcManager.PerformAction( UltraCalcAction action, object data )
        {
            if ( UltraCalcAction.Recalc == action  )
                return this.ReCalc( (long)data );
            else
                return this.CalcEngine.PerformActionPartial(action, data);
        }
        #endregion //PerformAction

        #region ProcessEventQueue
        void IUltraCalcManager.ProcessEventQueue()
        {
            // just update all the events without a max duration.
            this.CalcEngine.CleanTopologicalEventQueue(-1);
        }
        #endregion //ProcessEventQueue

        #region BuildFormulaCalculationErrorEventArgs
        /// <summary>
        /// Throws on a null reference. A null errorInfo would fail when its Message is read. The
        /// icon is not used.
        /// </summary>
        private FormulaCalculationErrorEventArgs BuildFormulaCalculationErrorEventArgs(IUltraCalcReference reference,
            object errorValue, Infragistics.WebUI.CalcEngine.UltraCalcErrorValue errorInfo, Icon erronIcon)
        {
            if (reference == null)
                throw new ArgumentNullException("reference", "An object implementing IUltraCalcReference is required in order to construct FormulaErrorEventArgs.");

            return new FormulaCalculationErrorEventArgs(
                reference.Context,
                errorInfo.Message,
                errorValue,
                errorInfo,
                null);
        }
		#endregion // BuildFormulaCalculationErrorEventArgs
		#endregion // IUltraCalcManager

		#region Misc

        #region CreateCalcEngine

        private void CreateCalcEngine()
        {
            // Only the circularity, dirty and recalc events are forwarded. Dispose must unhook the
            // same three.
            this.calcEngine = new UltraCalcEngine();
		
            // Set up the CalcEngine events.
            //
            this.calcEngine.Circularity += new UltraCalcReferenceEventHandler( this.OnCalcEngineCircularity );
            this.calcEngine.DirtyValue += new UltraCalcReferenceEventHandler( this.OnCalcEngineDirtyValue );
            this.calcEngine.RecalcValue += new UltraCalcReferenceEventHandler( this.OnCalcEngineRecalcValue );
        }
        #endregion //CreateCalcEngine

		#region DelayCreateCalcReferenceProxy

        private void DelayCreateCalcReferenceProxy( CalcSettings calcSettings )
		{
            calcSettings.CreateCalcReferenceProxy();
		}
		#endregion //DelayCreateCalcReferenceProxy

        #region DirtyCalc
        private void DirtyCalc(IUltraCalcReference reference, ValueDirtiedAction action)
        {
            // The flag must be set before VerifyReCalc, because ReCalcSynchronous only runs when
            // isCalcDirty is true.
            this.isCalcDirty = true;

            // Fire the event for ValueDirtied
            FireEvent(CalcManagerEventIds.ValueDirtied, new ValueDirtiedEventArgs(reference.Context, action));

            VerifyReCalc();
        }
        #endregion // DirtyCalc

        #region DisposeCalcEngine

        private void DisposeCalcEngine()
        {
            UltraCalcEngine calcEngine = this.calcEngine;

            if (calcEngine == null)
                return;

            // Un-hook the events.
            // 
            calcEngine.Circularity -= new UltraCalcReferenceEventHandler(this.OnCalcEngineCircularity);
            calcEngine.DirtyValue -= new UltraCalcReferenceEventHandler(this.OnCalcEngineDirtyValue);
            calcEngine.RecalcValue -= new UltraCalcReferenceEventHandler(this.OnCalcEngineRecalcValue);
        }
        #endregion //DisposeCalcEngine

        #region FindCalcSettingsReference

        internal IUltraCalcReference FindCalcSettingsReference(string rootName)
        {
            // Lookups can run before OnLoad, for example while formulas compile. Loading on demand
            // makes sure the proxies exist. MustLoad sets isLoaded, so this only happens once.
            if (this.isLoaded == false)
                this.MustLoad();

            if (this.calcSettingsCollection != null)
                foreach (CalcSettings cs in this.calcSettingsCollection)
                {
                    // Alias matching is case-insensitive and returns the first match. Duplicate
                    // aliases are not detected.
                    if (0 == string.Compare(cs.AliasResolved, rootName, true))
                        return cs.CalcReferenceProxy;
                }
            return null;
        }

        #endregion // FindCalcSettingsReference

        #region FindNamedReference
        internal IUltraCalcReference FindNamedReference(string rootName)
        {
            if (this.isLoaded == false)
                this.MustLoad();

            // Checked after loading since loading may hook up additional
            // reference proxies.
            //
            if ( null != this.namedReferences && this.namedReferences.Exists( rootName ) )
            {
                NamedReferencesCollection namedReferencesCollection = this.NamedReferences;
                
                // Exists was checked above, so IndexOf finds the name and the cast assumes the
                // item is a NamedReference.
                return (namedReferencesCollection.GetItem(namedReferencesCollection.IndexOf(rootName)) as NamedReference).CalcReferenceProxy;
            }

            return null;
        }
        #endregion // FindNamedReference

		internal IUltraCalcReference FindParticipantReference(string rootName)
		{
			// Participant keys are stored lower-cased in AddParticipant, so the lookup name is
			// lower-cased as well.
			if (this.calcParticipants != null && this.calcParticipants.ContainsKey(rootName.ToLower()))
				return((IUltraCalcParticipant)this.calcParticipants[rootName.ToLower()]).RootReference;
			return null;
		}

        #region FindRootReference

        /// <summary>
        ///  used to find a root in the UltraCalcManager.
        /// </summary>
        /// <param name="rootName">The name of the root reference you want to find.</param>
		internal IUltraCalcReference FindRootReference(string rootName)
        {
			// If it's a root, get it from one of the collections
			IUltraCalcReference newReference = FindNamedReference(rootName);

			if (newReference != null)
				return newReference;

			newReference = FindCalcSettingsReference(rootName);
			
			if (newReference != null)
				return newReference; 


			newReference = this.FindParticipantReference(rootName);
			
			if (newReference != null)
				return newReference;
			
			return null;
		}
        #endregion // FindRootReference

        #region FireEvent

        internal void FireEvent(CalcManagerEventIds id, EventArgs e)
        {
            // The event manager can block an event, for example while one of the same id is
            // already in progress. Blocked events are dropped, not queued.
            if (!EventManager.CanFireEvent(id))
                return;

            // The in-progress count is raised around the handler so that re-entrant firing of the
            // same id can be detected. The finally block keeps the count balanced when a handler
            // throws.
            EventManager.IncrementInProgress(id);
            try
            {
                // An id with no matching case only bumps and restores the in-progress count. Each
                // argument cast must match its id, or an InvalidCastException is thrown.
                switch (id)
                {
                    case CalcManagerEventIds.CalculationsCompleted:
                        this.OnCalculationsCompleted(e);
                        break;
                    case CalcManagerEventIds.FormulaSyntaxError:
                        this.OnFormulaSyntaxError((FormulaSyntaxErrorEventArgs)e);
                        break;
                    case CalcManagerEventIds.FormulaCircularityError:
                        this.OnFormulaCircularityError((FormulaCircularityErrorEventArgs)e);
                        break;
                    case CalcManagerEventIds.FormulaReferenceError:
                        this.OnFormulaReferenceError((FormulaCalculationErrorEventArgs)e);
                        break;
                    case CalcManagerEventIds.FormulaCalculationError:
                        this.OnFormulaCalculationError((FormulaCalculationErrorEventArgs)e);
                        break;
                    case CalcManagerEventIds.ValueDirtied:
                        this.OnValueDirtied((ValueDirtiedEventArgs)e);
                        break;
                    case CalcManagerEventIds.ParseValue:
                        this.OnParseValue((ParseValueEventArgs)e);
                        break;
                    case CalcManagerEventIds.FormatValue:
                        this.OnFormatValue((FormatValueEventArgs)e);
                        break;
                    case CalcManagerEventIds.NamedReferenceResultChanged:
                        this.OnNamedReferenceResultChanged((NamedReferenceResultChangedEventArgs)e);
                        break;
                }
            }
            finally
            {
                EventManager.DecrementInProgress(id);
            }
        }

        #endregion

        #region GetContainingControl

        private IContainer GetContainingControl()
		{
            IDesignerHost dh = this.DesignerHost;
                
			// The first designer component is taken as the container.
			if ( null != dh && null != dh.Container && 0 < dh.Container.Components.Count )
                return dh.Container.Components[0] as IContainer;
			else
				return null;
		}

        #endregion //GetContainingControl

        #region GetNamedReferenceNodes
        /// <summary>
        /// Converts a grouping's reference nodes to a hierarchical child of 
        /// the grouping
        /// </summary>
        /// <param name="category">The group to compile the nodes for</param>
        /// <returns>A reference node array to be used as an in-place child node array.</returns>
        private ReferenceNode[] GetNamedReferenceNodes( string category )
        {
            if ( null != this.namedReferences )
            {
                ArrayList arrList = new ArrayList();
				foreach (NamedReference nr in this.namedReferences)
                {
                    // A category that is null or whitespace only counts as unassigned.
                    bool bReferenceIsDesignatedUnassigned = ( null == nr.Category || 0 == nr.Category.Trim().Length );
                    bool bParameterIsDesignatedUnassigned = ( UltraWebCalcManager.NamedReferencesUnassignedCategoryName == category );
                    bool bParameterIsDesignatedAll = ( UltraWebCalcManager.NamedReferencesAllCategoryName == category );
                    // Named categories match case-insensitively. The All and Unassigned folder
                    // names are compared with ==.
                    bool bParameterMatchesReference = ( false == bReferenceIsDesignatedUnassigned ) && (
                        0 == string.Compare( category, nr.Category, true ) );
                    if  (
                        ( bParameterIsDesignatedAll ||
                          bParameterMatchesReference ) ||
                        ( bParameterIsDesignatedUnassigned &&
                          bReferenceIsDesignatedUnassigned )
                        )
                    {
                        ReferenceNode reference = new ReferenceNode(
                            nr.CalcReferenceProxy, null, true, null, ReferenceNodeType.NamedReference );
                        arrList.Add( reference );
                    }
                }
                // An empty array, never null, when the collection exists. GetReferenceTree relies
                // on this to read Length.
                return (ReferenceNode[])arrList.ToArray( typeof( ReferenceNode ) );
            }
            return null;
        }
        #endregion //GetNamedReferenceNodes

        #region GetUniqueCategories

        internal static string[] GetUniqueCategories( NamedReferencesCollection namedReferences )
        {
            ArrayList arrList = new ArrayList();
            foreach ( NamedReference nr in namedReferences )
            {
                string category = nr.Category;
                // Duplicates are removed case-sensitively, so categories differing only in case
                // appear twice, but GetNamedReferenceNodes fills both with the same items.
                if ( null != category && 0 < category.Length && false == arrList.Contains( category ) )
                    arrList.Add( category );
            }
            arrList.Sort();
            return (string[])arrList.ToArray( typeof( string ) );
        }

        internal static string[] GetUniqueCategories( UltraCalcFunctionFactory funcFactory )
        {
            ArrayList list = new ArrayList();
            foreach ( UltraCalcFunction function in funcFactory )
            {
                string category = function.Category;
                if ( null != category && 0 < category.Length && false == list.Contains( category ) )
                    list.Add( category );
            }
            list.Sort();
            return (string[])list.ToArray( typeof( string ) );
        }

        #endregion //GetUniqueCategories
	
        #region IsInDesignMode

        internal bool IsInDesignMode
        {
            get
            {
                return null != this.Site && this.Site.DesignMode;
            }
        }
        #endregion //IsInDesignMode

        #region OnCalcEngineDirtyValue

        private void OnCalcEngineDirtyValue(object sender, UltraCalcReferenceEventArgs e)
        {
            OnCalcEngineDirtyValue(e);
        }
        #endregion //OnCalcEngineDirtyValue


        #region OnCalcEngineRecalcValue

        private void OnCalcEngineRecalcValue(object sender, UltraCalcReferenceEventArgs e)
        {
            OnCalcEngineRecalcValue(e);
        }
        #endregion //OnCalcEngineRecalcValue

        #region OnCalcEngineCircularity

        private void OnCalcEngineCircularity(object sender, UltraCalcReferenceEventArgs e)
        {
            // A circularity without a reference is ignored.
            if ( null != e.Reference )
            {
                // We don't want to keep raising this error for the same formula.
                // E.g. a formula that calculates on each row.
                //
                string formulaString = e.Reference.Formula.FormulaString;
                // Keyed by formula text, not by reference, so a formula repeated on every row
                // reports its circularity once. The table is never cleared here, so each distinct
                // formula text is reported only once per instance.
                if (this.CircularityFormulasTable.ContainsKey(formulaString))
                    return;

                string circularityMessage = SR.GetString("FormulaCircularityError_Default_Message", e.Reference.AbsoluteName, formulaString);
                FormulaCircularityErrorEventArgs fce = new FormulaCircularityErrorEventArgs(e.Reference.Context, circularityMessage, true);

                // The formula text is recorded before firing, so a handler that triggers another
                // recalc cannot raise the same circularity again.
                this.CircularityFormulasTable.Add(formulaString, null);

                FireEvent(CalcManagerEventIds.FormulaCircularityError, fce);

            }
        }
        #endregion //OnCalcEngineCircularity

        #region OnControlDisposed

		private void OnControlDisposed(object sender, EventArgs e)
		{
			// When a control is disposed, its settings are removed so that the manager does not
			// keep the control or its reference alive.
			SetCalcSettings((Control)sender, null);
		}

        #endregion //OnControlDisposed

        #region RaiseFormulaSyntaxError

        internal FormulaSyntaxErrorEventArgs RaiseFormulaSyntaxError(IUltraCalcReference reference,
			string errorMessage)
        {
			if (reference == null)
				throw new ArgumentNullException("reference");

			// Build up the message
            string message = SR.GetString("FormulaSyntaxError_Default_Message", reference.AbsoluteName, errorMessage);

			// Build the EventArgs:
			FormulaSyntaxErrorEventArgs ea = new FormulaSyntaxErrorEventArgs(
				reference.Context,
				message,
				true);

			// Raise the event:
			FireEvent(CalcManagerEventIds.FormulaSyntaxError, ea);

			// Return the EventArgs
			return ea;
		}
        #endregion //RaiseFormulaSyntaxError

        #region RaiseNamedReferenceResultChanged

        internal NamedReferenceResultChangedEventArgs RaiseNamedReferenceResultChanged(NamedReference namedReference)
        {
            NamedReferenceResultChangedEventArgs ea = new NamedReferenceResultChangedEventArgs(
                namedReference);

            FireEvent(CalcManagerEventIds.NamedReferenceResultChanged, ea);

            return ea;
        }
        #endregion //RaiseNamedReferenceResultChanged


        #region ReCalc(bool)

        // Performs an untimed recalculation.
        private bool ReCalc(bool ignoreSuspend)
        {
            // The ignoreSuspend argument is not used. This overload routes to ReCalc(-1), and -1
            // means an unlimited duration.
            return this.ReCalc(-1);
        }
        #endregion // ReCalc(bool)

        #region ReCalcInternal
        
        /// <summary>
        /// Re-entrant calls, such as an event handler that triggers a recalc, return the current
        /// dirty flag instead of starting a nested engine pass.
        /// </summary>
        private bool ReCalcInternal(long ticks, bool ignoreSuspend)
        {
            if (this.reCalcInProgress)
                return this.isCalcDirty;

            try
            {
                this.reCalcInProgress = true;

                // A non-null containingControl is set in design mode through Site. While it is
                // set, no calculation runs and the dirty flag is returned unchanged.
                if (this.containingControl != null)
                {
                    return this.isCalcDirty;
                }
                else
                    // Don't calc if were in design mode, or disposing.
                    if (!IsInDesignMode && !this.isDisposing)
                    {
                        // Don't calc if they've called the SuspendCalc() method 
                        // (unless suspension is to be ignored).
                        if (ignoreSuspend || !IsCalcSuspended)
                        {
                            // The engine returns true while work remains, for example when a tick
                            // budget ran out. CalculationsCompleted fires only once it reports
                            // clean.
                            this.isCalcDirty = this.CalcEngine.Recalc(ticks);
                            if (this.isCalcDirty == false)
                                this.FireEvent(CalcManagerEventIds.CalculationsCompleted, new System.EventArgs());
                        }
                    }
            }
            finally
            {
                // The flag is cleared in finally so that an exception inside the engine or a
                // handler does not block all later recalcs.
                this.reCalcInProgress = false;
            }

            return this.isCalcDirty;

        }
        #endregion // ReCalcInternal

        #region ReCalcSynchronous

        private bool ReCalcSynchronous()
        {
            // Only recalculates when something is dirty and the frequency is Synchronous. In
            // Manual mode, dirt accumulates until ReCalc is called.
            if (this.isCalcDirty && this.calcFrequency == CalcFrequency.Synchronous)
            {
                // Don't recalc if in design mode.
                //
                if ( ! this.IsInDesignMode )
                    this.isCalcDirty = ReCalc();
            }

            return this.isCalcDirty;
        }
        #endregion // ReCalcSynchronous

        #region SortReferences

        private void SortReferences( ReferenceNode[] referenceNodes )
        {
            if ( null != referenceNodes && 0 < referenceNodes.Length )
            {
                Array.Sort( referenceNodes, this.RefNodeComparer );
                foreach( ReferenceNode refNode in referenceNodes )
                {
                    if ( null != refNode.ChildReferences && 0 < refNode.ChildReferences.Length )
                        SortReferences( refNode.ChildReferences );
                }
            }
        }

        #endregion // SortReferences

        #region VerifyReCalc

        private void VerifyReCalc()
        {
            switch( this.calcFrequency )
            {
                // Asynchronous is treated the same as Synchronous here, even though the
                // CalcFrequency setter never stores it.
                case CalcFrequency.Asynchronous:
                case CalcFrequency.Synchronous:
                    this.isCalcDirty = this.ReCalcSynchronous();
                    break;
                case CalcFrequency.Manual:
                    break;
                default:
                    break;
            }
        }
        #endregion // VerifyReCalc

        #endregion Misc

        #region Events

        #region CalcEngineDirtyValue Events from IUltraCalcManager

        event UltraCalcReferenceEventHandler IUltraCalcManager.CalcEngineDirtyValue
        {
            add
            {
                Events.AddHandler(EVENT_CALCENGINEDIRTYVALUE, value);
            }
            remove
            {
                Events.RemoveHandler(EVENT_CALCENGINEDIRTYVALUE, value);
            }
        }
        #endregion //CalcEngineDirtyValue Events from IUltraCalcManager

        #region CalcEngineRecalcValue Events from IUltraCalcManager

        event UltraCalcReferenceEventHandler IUltraCalcManager.CalcEngineRecalcValue
        {
            add
            {
                Events.AddHandler(EVENT_CALCENGINERECALCVALUE, value);
            }
            remove
            {
                Events.RemoveHandler(EVENT_CALCENGINERECALCVALUE, value);
            }
        }
        #endregion //CalcEngineRecalcValue Events from IUltraCalcManager

        #region CalculationsCompleted
        /// <summary>
        /// <para>Occurs after all references have been recalculated.</para> 
        /// </summary>
		[LocalizedDescription("LD_UltraCalcManager_E_CalculationsCompleted")]
        public event EventHandler CalculationsCompleted
        {
            add 
            {
                Events.AddHandler(EVENT_CALCULATIONSCOMPLETED, value);
            }
            remove 
            {
                Events.RemoveHandler(EVENT_CALCULATIONSCOMPLETED, value);
            }
        }
        #endregion //CalculationsCompleted

        #region FormatValue
        /// <summary>
        /// Occurs when a value needs to be formatted for display.
        /// </summary>
        [LocalizedDescription("LD_UltraCalcManager_E_FormatValue")]
        public event FormatValueEventHandler FormatValue
        {
            add 
            {
                Events.AddHandler(EVENT_FORMATVALUE, value);
            }
            remove 
            {
                Events.RemoveHandler(EVENT_FORMATVALUE, value);
            }
        }
        #endregion //FormatValue

        #region FormulaCircularityError
        /// <summary>
        /// <para>Occurs when a formula is found to be circular.</para> 
        /// </summary>
		[LocalizedDescription("LD_UltraCalcManager_E_FormulaCircularityError")]
		[LocalizedCategory("LC_Error")]
        public event FormulaCircularityErrorEventHandler FormulaCircularityError
        {
            add 
            {
                Events.AddHandler(EVENT_FORMULACIRCULARITYERROR, value);
            }
            remove 
            {
                Events.RemoveHandler(EVENT_FORMULACIRCULARITYERROR, value);
            }
        }
        #endregion //FormulaCircularityError

        #region FormulaSyntaxError
        /// <summary>
        /// <para>Occurs when a formula contains a syntax error.</para> 
        /// </summary>
        [LocalizedDescription("LD_UltraCalcManager_E_FormulaSyntaxError")]
		[LocalizedCategory("LC_Error")]
        public event FormulaSyntaxErrorEventHandler FormulaSyntaxError
        {
            add 
            {
                Events.AddHandler(EVENT_FORMULASYNTAXERROR, value);
            }
            remove 
            {
                Events.RemoveHandler(EVENT_FORMULASYNTAXERROR, value);
            }
        }
        #endregion //FormulaSyntaxError

        #region FormulaReferenceError
        /// <summary>
        /// <para>Occurs when a formula refers to something that does not exist.</para> 
        /// </summary>
		[LocalizedDescription("LD_UltraCalcManager_E_FormulaReferenceError")]
		[LocalizedCategory("LC_Error")]
        public event FormulaCalculationErrorEventHandler FormulaReferenceError
        {
            add 
            {
                Events.AddHandler(EVENT_FORMULAREFERENCEERROR, value);
            }
            remove 
            {
                Events.RemoveHandler(EVENT_FORMULAREFERENCEERROR, value);
            }
        }
        #endregion //FormulaReferenceError

        #region FormulaCalculationError
        /// <summary>
        /// <para>Occurs when a formula returns an error other than a reference error.</para> 
        /// </summary>
		[LocalizedDescription("LD_UltraCalcManager_E_FormulaCalculationError")]
		[LocalizedCategory("LC_Error")]
        public event FormulaCalculationErrorEventHandler FormulaCalculationError
        {
            add 
            {
                Events.AddHandler(EVENT_FORMULACALCULATIONERROR, value);
            }
            remove 
            {
                Events.RemoveHandler(EVENT_FORMULACALCULATIONERROR, value);
            }
        }
        #endregion //FormulaCalculationError

        #region NamedReferenceResultChanged
        /// <summary>
        /// <para>Occurs when the result of the calculation of a named references changes.</para> 
        /// </summary>
        [LocalizedDescription("LD_UltraCalcManager_E_NamedReferenceResultChanged")]
        public event NamedReferenceResultChangedEventHandler NamedReferenceResultChanged
        {
            add 
            {
                Events.AddHandler(EVENT_NAMEDREFERENCERESULTCHANGED, value);
            }
            remove 
            {
                Events.RemoveHandler(EVENT_NAMEDREFERENCERESULTCHANGED, value);
            }
        }
        #endregion //NamedReferenceResultChanged

        #region ParseValue
        /// <summary>
        /// Occurs before a value is committed to an object, 
        /// allowing for conversion from any data type you require.
        /// </summary>
        /// <remarks>Allows you to parse your own input into your own type
        /// if you have your own complex input storage and want to use it
        /// as the editable format.
        /// </remarks>
		[LocalizedDescription("LD_UltraCalcManager_E_ParseValue")]
        public event ParseValueEventHandler ParseValue
        {
            add 
            {
                Events.AddHandler(EVENT_PARSEVALUE, value);
            }
            remove 
            {
                Events.RemoveHandler(EVENT_PARSEVALUE, value);
            }
        }
        #endregion //ParseValue

        #region ValueDirtied
        /// <summary>
        /// <para>Occurs when a value is dirtied.</para> 
        /// </summary>
        [LocalizedDescription("LD_UltraCalcManager_E_ValueDirtied")]
        public event ValueDirtiedEventHandler ValueDirtied
        {
            add 
            {
                Events.AddHandler(EVENT_VALUEDIRTIED, value);
            }
            remove 
            {
                Events.RemoveHandler(EVENT_VALUEDIRTIED, value);
            }
        }
        #endregion //ValueDirtied


        #endregion // Events

        internal void OnComponentChanged()
		{
			if (this.Site != null && this.Site.DesignMode)
			{
				// Designer notification failures are swallowed so that settings changes still
				// succeed at design time.
				try
				{
					IDesignerHost host = (IDesignerHost)this.Site.GetService(typeof(IDesignerHost));
					if (host != null)
					{
						IComponentChangeService changeService = (IComponentChangeService)host.GetService(typeof(IComponentChangeService));

						if (changeService != null)
						{
							changeService.OnComponentChanged(this, null, null, null);
						}
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		#region CalcSettings

        /// <summary>
        /// Returns or creates a new CalcSettings instance for the specified ASP.NET control.
        /// </summary>
        /// <param name="control">The ASP.NET control for which to return CalcSettings.</param>
        public CalcSettings GetCalcSettings(Control control)
        {
            // Lazily creates and registers settings on first request. The Disposed hook removes
            // them again when the control goes away.
            if (!this.CalcSettingsCollection.Contains(control.UniqueID))
            {
                CalcSettings cs = new CalcSettings();
                cs.control = control;
                cs.CalcManager = this;
                cs.CreateCalcReferenceProxy();
                this.CalcSettingsCollection.Add(control, cs);
                control.Disposed += new EventHandler(this.OnControlDisposed);
            }
			return this.CalcSettingsCollection[control.UniqueID] as CalcSettings ;
        }

		/// <summary>
		/// A collection of CalcSettings instances that allow any ASP.NET control to participate in calculations.
		/// </summary>
		/// <value>
		/// CalcSettings instances are added to this collection via the SetCalcSettings () method.
		/// </value>
		/// <seealso cref="SetCalcSettings(Control, CalcSettings)"/>
		/// <seealso cref="CalcSettings"/>
        /// <seealso cref="CalcSettingsCollection"/>
        [
        // Needed to be set to content because the collection items
        // are settable
        //
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never),
        PersistenceMode(PersistenceMode.InnerProperty),
        NotifyParentProperty(true)
        ] 
        public CalcSettingsCollection CalcSettingsCollection
        {
			get
			{
				if (this.calcSettingsCollection == null)
					this.calcSettingsCollection = new CalcSettingsCollection(this);
				return this.calcSettingsCollection;
			}
        }

		/// <summary>
		/// Assigns the CalcSettings for the specified control, replacing any existing ones.
		/// </summary>
		/// <param name="control">The control being extended.</param>
		/// <param name="calcSettings">The new CalcSettings, or null to remove them.</param>
		public void SetCalcSettings(Control control, CalcSettings calcSettings)
		{
            // While disposing, a null control gets past this check but then fails in CanExtend's
            // type test.
            if (control == null && isDisposing == false)
                throw new ArgumentNullException("control");

			// Rejects non-controls, controls that are themselves references or calc managers, and
			// participants that suppress calc settings.
			if (((IExtenderProvider) this).CanExtend(control) == false)
				throw new ArgumentException(SR.GetString("LE_Exception_8"));

			// remove the existing calc settings to prevent unnecessary overuse of memory
			if (this.CalcSettingsCollection.Contains(control.UniqueID))
			{
				CalcSettings oldCS = this.CalcSettingsCollection[control.UniqueID];
                // The old reference is removed from the engine before the settings are dropped, so
                // no formulas stay bound to a dead proxy.
                if (oldCS != null && oldCS.HasReference)
                {
                    ((IUltraCalcManager)this).RemoveReference(oldCS.CalcReferenceProxy);
                }
				this.CalcSettingsCollection.Remove(oldCS);
                oldCS.UnHookPropertyChanged();
				// Unhooking here balances the hook added below, so a replaced setting does not
				// leave two Disposed handlers.
				control.Disposed-=new EventHandler(this.OnControlDisposed);
			}

			// if we are assigning a new one
			if ( null != calcSettings )
			{
				calcSettings.Control = control;
				calcSettings.CalcManager = this;

                // In design mode no proxy is built, so design-time settings have no reference
                // until runtime.
                if ( ! IsInDesignMode )
                    calcSettings.CreateCalcReferenceProxy( );

                this.CalcSettingsCollection.Add(control, calcSettings);

                control.Disposed+=new EventHandler(this.OnControlDisposed);

                // If the CalcSettings has PropertyName that is a real property and it's 
                // not in design mode, hook up the proxy to get the value from the property
                // and also automatically set the value every time it's dirtied since the
                // cs is being set at runtime.
                if ( ! IsInDesignMode && null != calcSettings.PropertyName && 
                    0 < calcSettings.PropertyName.Length )
                {
                    calcSettings.HookPropertyChanged();                    
                }
            }

            // Notifies the designer, which only acts when sited in design mode.
            OnComponentChanged();
        }

		/// <summary>
		/// Returns a value that indicates whether any CalcSettings properties for
		/// the specified control has been added/modified by the user. Used by
		/// the Visual Studio.NET code serializer to determine whether the UltraCalcManager
		/// should be serialized to the WebForm.
		/// </summary>
		/// <param name="control">The control being extended.</param>
		/// <returns>True if any of the CalcSettings are not in the default state.</returns>
		[
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public bool ShouldSerializeCalcSettings(Control control)
		{
			if (control == null)
				return false;

			if (!this.CalcSettingsCollection.Contains(control.UniqueID))
				return false;

			CalcSettings cs = this.CalcSettingsCollection[control.UniqueID];
			if ( null == cs )
				return false;
			return cs.ShouldSerialize();
		}

		/// <summary>
		/// Resets any CalcSettings properties for a control. Used by the Visual Studio.NET
		/// designer to revert back to a default state.
		/// </summary>
		/// <param name="control">The control being extended.</param>
		[
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public void ResetCalcSettings(Control control)
		{
			// do nothing if the control is null
			if (control == null)
				return;

			// get the calcSettings
			if (!this.CalcSettingsCollection.Contains(control.UniqueID))
				return;

			CalcSettings cs = this.CalcSettingsCollection[control.UniqueID];

			// null check
			if ( null == cs )
				return;

			// reset the collection
			cs.Reset();
		}
        #endregion // CalcSettings 
        
        #region IUltraCalcManager
        #region AddParticipant

        void IUltraCalcManager.AddParticipant(IUltraCalcParticipant participant)
		{
			if (participant == null)
				throw new ArgumentNullException("participant");

			IUltraCalcReference reference = participant.RootReference;

			if (reference == null )
				throw new ArgumentException(SR.GetString("LE_Exception_10"), SR.GetString("LE_Exception_11"));

			// Check to make sure it's a valid root name
			//
            UltraRefParser parser = UltraRefParser.ParseReference(reference.AbsoluteName);

			if (!parser.IsRoot)
				throw new ArgumentException("Participant RootReference is not a Root Reference", "participant");


			// Otherwise, put it in our hashtable:
			string participantName = ((Control)participant).UniqueID.ToLower();

			// Check to see if it's being added to the project twice
			if (this.CalcParticipants.ContainsKey(participantName))
			{
				// This compares the participant with the stored participant object. Adding a
				// different participant under an existing key throws outside design mode.
				if (participant != this.CalcParticipants[participantName])
				{
					// Ignore the duplicate when in design mode.
					//
					if ((this.Site != null && this.Site.DesignMode) ||
						(this.Page != null && this.Page.Site != null && this.Page.Site.DesignMode))
						return;
					
					throw new ArgumentException("A participant named " + participantName + " already exists in the collection.", "participant");
				}
			}
			else
				// If not, OK
				this.CalcParticipants.Add(participantName, participant);

			// No need to fire event...the child references that the participant will add as part of its 
			// list of references will x-section with all the other participants who have their own
			// list of child references.
		}
        #endregion //AddParticipant

        #region RemoveParticipant

        void IUltraCalcManager.RemoveParticipant(IUltraCalcParticipant participant)
		{
			// Give up if we're asked to do something silly
			if (participant == null)
				throw new ArgumentNullException("participant");

			// Give up if the participants collection hasn't been initialized
			if (this.calcParticipants == null)
				return;

			// Give up if the participant isn't in the hashtable
			if (!this.calcParticipants.ContainsValue(participant))
                if ((this.Site == null || !this.Site.DesignMode) && (this.Page == null || this.Page.Site == null || !this.Page.Site.DesignMode))
				    throw new ArgumentException(SR.GetString("LE_Exception_14"), SR.GetString("LE_Exception_11"));

			foreach (object key in this.calcParticipants.Keys)
			{
				// If we find it, remove it
				if (participant == this.calcParticipants[key])
				{
					// Returning right after Remove matters: continuing to enumerate the Hashtable
					// after changing it would throw.
					this.calcParticipants.Remove(key);
					// No need to notify of removal...see above
					return;
				}
			}

		}
        #endregion //RemoveParticipant

        #region AddReference
        void IUltraCalcManager.AddReference(IUltraCalcReference reference)
		{
			if (reference == null)
				throw new ArgumentNullException("reference");

			// Add it to the engine
			this.CalcEngine.NotifyTopologicalChange(reference, ReferenceActionCode.Create);

			// Let the listener know the reference and context
			DirtyCalc(reference, ValueDirtiedAction.ReferenceAdded);
		}
        #endregion //AddReference

        #region RemoveReference
        void IUltraCalcManager.RemoveReference(IUltraCalcReference reference)
		{
			if (reference == null)
				throw new ArgumentNullException("reference");

			// Remove it from the engine
			this.CalcEngine.NotifyTopologicalChange(reference, ReferenceActionCode.Remove);

			// Let the listener know the referenece and context
			DirtyCalc(reference, ValueDirtiedAction.ReferenceRemoved);
		}
		#endregion //RemoveReference

        #region AddRowReference
		void IUltraCalcManager.AddRowReference(IUltraCalcReference reference)
		{
			if (reference == null)
				throw new ArgumentNullException("reference");

			// Add it to the engine
			this.CalcEngine.NotifyTopologicalChange(reference, ReferenceActionCode.Insert);

			// Let the listener know the reference and context
			DirtyCalc(reference, ValueDirtiedAction.RowReferenceAdded);
		}
        #endregion //AddRowReference

        #region RemoveRowReference
		void IUltraCalcManager.RemoveRowReference(IUltraCalcReference reference)
		{
			if (reference == null)
				throw new ArgumentNullException("reference");

			// Remove it from the engine
			this.CalcEngine.NotifyTopologicalChange(reference, ReferenceActionCode.Delete);

			// Let the listener know the referenece and context
			DirtyCalc(reference, ValueDirtiedAction.RowReferenceRemoved);
		}
        #endregion //RemoveRowReference

        #region RowsCollectionReferenceResynched
		void IUltraCalcManager.RowsCollectionReferenceResynched(IUltraCalcReference reference)
		{
			if (reference == null)
				throw new ArgumentNullException("reference");

			// Add it to the engine
			this.CalcEngine.NotifyTopologicalChange(reference, ReferenceActionCode.Resync);

			// Let the listener know the reference and context
			DirtyCalc(reference, ValueDirtiedAction.RowsCollectionReferenceResynched);
		}
        #endregion //RowsCollectionReferenceResynched

        #region RowsCollectionReferenceSorted
		void IUltraCalcManager.RowsCollectionReferenceSorted(IUltraCalcReference reference)
		{
			if (reference == null)
				throw new ArgumentNullException("reference");

			// Add it to the engine
			this.CalcEngine.NotifyTopologicalChange(reference, ReferenceActionCode.Sort);

			// Let the listener know the reference and context
			DirtyCalc(reference, ValueDirtiedAction.RowsCollectionReferenceSorted);
		}
        #endregion //RowsCollectionReferenceSorted

        #region RowsCollectionVisibilityChanged
		void IUltraCalcManager.RowsCollectionVisibilityChanged(IUltraCalcReference reference)
		{
			if (reference == null)
				throw new ArgumentNullException("reference");

            // Add it to the engine
            this.CalcEngine.NotifyTopologicalChange(reference, ReferenceActionCode.Visible);

			// Let the listener know the reference and context
			DirtyCalc(reference, ValueDirtiedAction.RowsCollectionVisibilityChanged);
		}
        #endregion //RowsCollectionVisibilityChanged

        #region EnsureCalculated

		bool IUltraCalcManager.EnsureCalculated(IUltraCalcReference reference, bool shouldWait)
		{
			return this.CalcEngine.IsDirty(reference, shouldWait);
		}

        #endregion  // EnsureCalculated

        #region AddFormula
		void IUltraCalcManager.AddFormula(IUltraCalcFormula formula)
		{
			if (formula == null)
				throw new ArgumentNullException("formula");

			// The formula is registered with the engine before DirtyCalc, which may immediately
			// recalculate in Synchronous mode.
			this.CalcEngine.AddFormula(formula);

			DirtyCalc(formula.BaseReference, ValueDirtiedAction.FormulaAdded);
		}
        #endregion //AddFormula

        #region RemoveFormula

		void IUltraCalcManager.RemoveFormula(IUltraCalcFormula formula)
		{
			if (formula == null)
				throw new ArgumentNullException("formula");

			this.CalcEngine.DeleteFormula(formula);

			DirtyCalc(formula.BaseReference, ValueDirtiedAction.FormulaRemoved);
		}
        #endregion // RemoveFormula

        #region CompileFormula

		IUltraCalcFormula IUltraCalcManager.CompileFormula(IUltraCalcReference baseReference, string formula)
		{
			IUltraCalcFormula newFormula = ((IUltraCalcManager)this).CompileFormula(baseReference, formula, false);
			
			return newFormula;
		}

		IUltraCalcFormula IUltraCalcManager.CompileFormula(IUltraCalcReference baseReference, string formula, bool suppressSyntaxErrorEvent)
		{
			if (baseReference == null)
				throw new ArgumentNullException("baseReference");

			if (formula == null)
				throw new ArgumentNullException("formula");

			// Attempt to build the formula, firing an event if it has syntax problems
            UltraCalcFormula retFormula = new UltraCalcFormula(baseReference, formula, this.CalcEngine.FunctionFactory);

			// A formula with a syntax error is still returned. Callers must check HasSyntaxError,
			// because the event may have been suppressed.
			if (retFormula.HasSyntaxError && suppressSyntaxErrorEvent == false)
				RaiseFormulaSyntaxError(baseReference, retFormula.SyntaxError);

			// Return the formula to the caller
			return retFormula;
		}
        #endregion //CompileFormula

        #region NotifyValueChanged
        void IUltraCalcManager.NotifyValueChanged(IUltraCalcReference reference)
		{
			if ( null == reference )
				throw new ArgumentNullException("reference");

			// Set the reference to dirty so that it will be recalced before
			// any of its dependents.
			//
			this.CalcEngine.NotifyValueChanged( reference );

			// dirty this calc.
			this.DirtyCalc( reference, ValueDirtiedAction.ValueChanged );
		}
        #endregion // NotifyValueChanged

        #region GetReference

        IUltraCalcReference IUltraCalcManager.GetReference(string name)
		{
			// Build a return value
			IUltraCalcReference retval = null;

			// Decompose the name into parts
            UltraRefParser parser = UltraRefParser.ParseReference(name);

			// Only the root part of the name picks the owner. The full name is then resolved by
			// that root's CreateReference.
			string rootName = parser.RootName;

			// Check for named references
			retval = FindRootReference(rootName);

			// Returns null when no root matches.
			if (retval == null)
				return retval;

			// Return the requested reference.
			return retval.CreateReference(name);
		}
        #endregion //GetReference

        #region RaiseFormulaError

        FormulaCalculationErrorEventArgs IUltraCalcManager.RaiseFormulaError(IUltraCalcReference reference,
            object errorValue, Infragistics.WebUI.CalcEngine.UltraCalcErrorValue errorInfo, Icon errorIcon)
        {
            // Hookup to UltraCalcManager event
            FormulaCalculationErrorEventArgs args = BuildFormulaCalculationErrorEventArgs(reference,
                errorValue, errorInfo, null);

			// Reference errors go to FormulaReferenceError. Every other error code goes to
			// FormulaCalculationError.
			if (errorInfo.Code != UltraCalcErrorCode.Reference)
				this.FireEvent(CalcManagerEventIds.FormulaCalculationError, args);
			else
				this.FireEvent( CalcManagerEventIds.FormulaReferenceError, args );

            return args;
        }
        #endregion // RaiseFormulaError        

        #endregion // IUltraCalcManager
        #region IDesignInfo
        /// <summary>
        /// Method implementation to force the OnLoad of the control
        /// </summary>
        void IDesignInfo.ForceOnLoad()
        {
            // Passes null event args into the normal load path, which also registers grids on the
            // page.
            this.OnLoad(null);
        }
        /// <summary>
        /// Method implementation to have the control load the calcsettings collection
        /// </summary>
        void IDesignInfo.InitializeCalcSettingsCollection()
        {
            // Collect the functors for wiring up all connections
            Queue functors = new Queue();

            // Settings with a key but no control are bound by searching the site container. The
            // functors they queue run only after every setting is loaded, so cross-references
            // resolve.
            foreach (CalcSettings setting in ((ICollection)this.CalcSettingsCollection))
            {
                // A null setting would still reach OnLoad below.
                if (null != setting && null != setting.Key && 0 < setting.Key.Length && null == setting.Control)
                    setting.Control = this.FindControlOnPage( setting.Key );

                setting.OnLoad(functors);
            }


            // Hookup all the controls
            while (0 < functors.Count)
            {
                ((CalcSettings.Functor)functors.Dequeue()).Invoke();
            }
            functors = null;
        }

		private Control FindControlOnPage( string id )
		{
            if ( null != this.Site )
            {
				IContainer container = this.Site.Container;
				if (container != null)
                {
					foreach (System.ComponentModel.IComponent component in container.Components)
					{
						Control control = component as Control;
						// Matches UniqueID exactly. A control not found leaves the setting
						// unbound.
						if (control != null && control.UniqueID == id)
							return control;
					}
				}
            }

			return null;
		}

        /// <summary>
        /// Gets all the available functions currently registered with the UltraCalcManager engine.
        /// </summary>
        /// <returns>An array of functions that are currently registered with the engine.</returns>
        UltraCalcFunction[] IDesignInfo.GetAllFunctions()
        {
            // Make sure the factory is loaded
            ArrayList children = new ArrayList();
            UltraCalcFunctionFactory factory = this.CalcEngine.FunctionFactory;

            // Start loading the children with our list of functions
            foreach (UltraCalcFunction functionDescriptor in factory)
            {
                children.Add(functionDescriptor);
            }
            children.Sort(FuncDescriptorComparer);

            return children.ToArray(typeof(UltraCalcFunction)) as UltraCalcFunction[];
        }

		/// <summary>
		/// Returns the functions for a category.
		/// </summary>
		/// <param name="category">Category of the functions to return</param>
		/// <returns>A list of functions</returns>
        UltraCalcFunction[] IDesignInfo.GetFunctions(string category)
        {
            // Make sure the factory is loaded
            ArrayList children = new ArrayList();
            UltraCalcFunctionFactory factory = this.CalcEngine.FunctionFactory;

            // Start loading the children with our list of functions
            foreach (UltraCalcFunction function in factory)
            {
				// Unlike named-reference categories, function categories are compared
				// case-sensitively.
				if (string.Compare(function.Category, category) == 0)
					children.Add(function);
            }
            children.Sort( this.FuncDescriptorComparer );

            return children.ToArray(typeof(UltraCalcFunction)) as UltraCalcFunction[];
        }
        /// <summary>
        /// Builds a hierarchical array of two root-based reference nodes: named references, and calc settings and participants.
        /// </summary>
        /// <returns>Two reference nodes representing the named references, and the calc settings and participants</returns>
        ReferenceNode[] IDesignInfo.GetReferenceTree()
        {
            // Start loading the children with our list of references
            ArrayList list = new ArrayList();
            ReferenceNode rConvoluted = null;
			IFormulaProvider participantFormulaProvider = null;

            // First the named references convoluted reference tree
            ReferenceNode rNamedReferences = new ReferenceNode( null, null, false, SR.GetString("LD_ReferenceNode_NamedRefs"), ReferenceNodeType.RootNamedReferences );
            ArrayList arrListNamedReferences = new ArrayList();
            list.Add( rNamedReferences );

            // Second step, page/control refs
            ReferenceNode rPageAndControlRefs = new ReferenceNode(
                null, null, false, SR.GetString("LD_ReferenceNode_CalcSettingsAndParticipants"),
                ReferenceNodeType.RootCalcSettingsAndParticipants );
            ArrayList arrListLivingReferences = new ArrayList();
            list.Add( rPageAndControlRefs );

            // Get the named references first.
            //
            if ( null != this.namedReferences )
            {
                ReferenceNode rNamedReferencesAll = new ReferenceNode(
                    null, null, false, UltraWebCalcManager.NamedReferencesAllCategoryName, ReferenceNodeType.FolderReferenceAll );
                arrListNamedReferences.Add( rNamedReferencesAll );
                rNamedReferencesAll.ChildReferences = this.GetNamedReferenceNodes(UltraWebCalcManager.NamedReferencesAllCategoryName);

                // The All folder is always added. The Unassigned folder is added only when
                // non-empty.
                ReferenceNode[] arrReferenceNodesUnassigned = this.GetNamedReferenceNodes(UltraWebCalcManager.NamedReferencesUnassignedCategoryName);
                // Only add the unassigned folder if there is a child that belongs in it.
                if ( arrReferenceNodesUnassigned.Length > 0 )
                {
                    ReferenceNode rNamedReferencesUnassigned = new ReferenceNode(
                        null, null, false, UltraWebCalcManager.NamedReferencesUnassignedCategoryName, ReferenceNodeType.FolderReferenceUnassigned );
                    arrListNamedReferences.Add( rNamedReferencesUnassigned );
                    rNamedReferencesUnassigned.ChildReferences = arrReferenceNodesUnassigned;
                }

                // Get a unique collection of categories
                string[] imgGroups = UltraWebCalcManager.GetUniqueCategories(namedReferences);

                foreach (string sCategory in imgGroups)
                {
                    rConvoluted = new ReferenceNode(
                        null, null, false, sCategory, ReferenceNodeType.FolderReference);					
                    arrListNamedReferences.Add( rConvoluted );
                    rConvoluted.ChildReferences = GetNamedReferenceNodes( sCategory );    
                }
            }

            rNamedReferences.ChildReferences = (ReferenceNode[])arrListNamedReferences.ToArray(typeof(ReferenceNode));


            if (this.CalcSettingsCollection != null)
			{
				ICollection list2 = calcSettingsCollection;
				foreach (CalcSettings cs in list2)
                {
                    // Only settings that have a proxy and a non-blank property name appear in the
                    // tree, labelled as alias.property.
                    if (cs.HasReference && null != cs.PropertyName && 0 < cs.PropertyName.Trim().Length)
                    {
                        ReferenceNode rn = new ReferenceNode(
                            cs.CalcReferenceProxy, null, true, cs.AliasResolved + "." + cs.PropertyName );
                        arrListLivingReferences.Add( rn );
                    }
                }
			}

            if (this.calcParticipants != null)
			{
				ICollection list3 = this.calcParticipants.Values;
				foreach (IUltraCalcParticipant participant in list3)
				{
					ReferenceNode rn = participant.GetDesignerReferences(participantFormulaProvider);
					if (rn != null)
						arrListLivingReferences.Add(rn);
				}
			}

            rPageAndControlRefs.ChildReferences = (ReferenceNode[])arrListLivingReferences.ToArray( typeof( ReferenceNode ) );

            // Sort reference nodes as they are are produced
            ReferenceNode[] imgRefs = (ReferenceNode[])list.ToArray(typeof(ReferenceNode));
            // Sorting is recursive, so every folder level is ordered by RefNodeComparer.
            SortReferences( imgRefs );
            return imgRefs;
        }

		IUltraCalcReference IDesignInfo.GetUltraCalcReference(NamedReference namedReference)
		{
			return namedReference.CalcReferenceProxy;
		}

		IUltraCalcReference IDesignInfo.GetUltraCalcReference(CalcSettings calcSettings)
		{
			return calcSettings.CalcReferenceProxy;
		}
        /// <summary>
        /// Returns any functions that aren't assigned to a category.
        /// </summary>
        UltraCalcFunction[] IDesignInfo.GetUnassignedFunctions()
        {
            ArrayList children = new ArrayList();
            // Make sure the factory is loaded
            UltraCalcFunctionFactory factory = this.CalcEngine.FunctionFactory;

            // Start loading the children with our list of functions
            foreach (UltraCalcFunction function in factory)
            {
                if ( null == function.Category || 0 == function.Category.Length )
                    children.Add( function );
            }
            children.Sort( this.FuncDescriptorComparer );

            return children.ToArray(typeof(UltraCalcFunction)) as UltraCalcFunction[];
        }
        
        string[] IDesignInfo.GetUniqueFunctionCategories()
        {
            return UltraWebCalcManager.GetUniqueCategories(this.CalcEngine.FunctionFactory);
        }

        #endregion //IDesignInfo

        /// <summary>
        /// View state arrives as a Pair: First is the base control state and Second is this
        /// control's own Pair of named-reference and calc-settings state. Anything that is not a
        /// Pair is ignored entirely, so neither part is restored.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            Pair p = savedState as Pair;

            if (null != p)
            {
                base.LoadViewState(p.First);

                this.OnLoadViewState(p.Second);
            }
        }


        protected override void TrackViewState()
        {
            // The tracking flag is read before base.TrackViewState runs, so children receive the
            // state from before this call. OnTrackViewState also calls base.TrackViewState itself,
            // so the base call runs twice here.
            this.OnTrackViewState(base.IsTrackingViewState);
            base.TrackViewState();
        }

        protected override object SaveViewState()
        {
            // Always returns a Pair, even when OnSaveViewState returns null, so that LoadViewState
            // always finds the two-slot layout it expects.
            Pair p = new Pair();
            p.First = base.SaveViewState();
            p.Second = this.OnSaveViewState();
            return p;
        }
    }
}
