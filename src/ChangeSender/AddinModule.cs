/*
 * Runs as an Outlook add-in that chooses and records a sender address for outgoing mail. The
 * Startup handler loads cSettings and the licence. The new-inspector and inline-response handlers
 * then pick a "Send as" address for each unsent mail item. They use configured defaults or, when
 * those give nothing, match profiles against the headers of the mail last selected in an explorer,
 * which the selection handler keeps in GlobalLastMail. At send time DoItemSend looks up the
 * matching profile and writes its combined string into a "Sent as" user property and into two
 * internet headers through raw MAPI calls in SetHeader, while GetHeader parses header text that
 * GetInternetHeaders reads. Settings and License are assigned only in the Startup handler, and the
 * other handlers read them, so every step logs through a shared, lock-guarded rolling file.
 */
namespace ChangeSender
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Threading;
    using System.Runtime.InteropServices;
    using AddinExpress.OL;
    using AddinExpress.MSO;

    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// The Guid and ProgId give the COM identity under which this module is registered;
    /// AddinRegister and AddinUnregister pass the type to the Add-in Express routines that record
    /// it.
    /// </summary>
    [Guid("8f25e81b-321b-4bb3-9cac-9431664d0137"), ProgId("ChangeSenderV3.AddinModule")]
    public class AddinModule : AddinExpress.MSO.ADXAddinModule
    {

        #region Designer generated code
        /// <summary>
        /// Watches the default Sent Items folder. It is created in AddinModule_AddinStartupComplete
        /// and disconnected and disposed in AddinModule_AddinBeginShutdown, so it is null until
        /// startup completes.
        /// </summary>
        private OutlookItemsEventsClass itemsEvents;
        private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookEvents;
        /// <summary>
        /// Owns the three form registrations: item 1 is a compose-mode pane for mail, post and
        /// meeting items, item 2 a read-mode pane for mail, and item 3 a pane above the explorer
        /// reading pane used for inline replies.
        /// </summary>
        private AddinExpress.OL.ADXOlFormsManager adxOlFormsManager1;
        private AddinExpress.MSO.ADXOlExplorerMainMenu adxOlExplorerMainMenu1;

        /// <summary>
        /// Nine shortcuts, Ctrl+1 through Ctrl+9, each routed to adxKeyboardShortcutX_Action with
        /// its digit; HandleShortcuts is set on the module so their Action events are raised.
        /// </summary>
        private AddinExpress.MSO.ADXKeyboardShortcut adxKeyboardShortcut1;
        private AddinExpress.MSO.ADXKeyboardShortcut adxKeyboardShortcut2;
        private AddinExpress.MSO.ADXKeyboardShortcut adxKeyboardShortcut3;
        private AddinExpress.MSO.ADXKeyboardShortcut adxKeyboardShortcut4;
        private AddinExpress.MSO.ADXKeyboardShortcut adxKeyboardShortcut5;
        private AddinExpress.MSO.ADXKeyboardShortcut adxKeyboardShortcut6;
        private AddinExpress.MSO.ADXKeyboardShortcut adxKeyboardShortcut7;
        private AddinExpress.MSO.ADXKeyboardShortcut adxKeyboardShortcut8;
        private AddinExpress.MSO.ADXKeyboardShortcut adxKeyboardShortcut9;
        /// <summary>
        /// adxKeyboardShortcutX_Action asks for this item's current form to tell whether a compose
        /// pane is active, and adxOutlookEvents_NewInspector reveals its hidden instances.
        /// </summary>
        private AddinExpress.OL.ADXOlFormsCollectionItem adxOlFormsCollectionItem1;
        private AddinExpress.OL.ADXOlFormsCollectionItem adxOlFormsCollectionItem2;
        private AddinExpress.MSO.ADXCommandBarButton adxCommandBarButton1;
        private AddinExpress.MSO.ADXCommandBarPopup adxCommandBarPopup1;
        private AddinExpress.MSO.ADXRibbonTab adxRibbonTab1;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup1;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButtonConfigure;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButtonAbout;
        /// <summary>
        /// The inline-reply pane. Its instances are shown by
        /// adxOutlookEvents_ExplorerInlineResponse and hidden again when an inline response closes
        /// or a new explorer opens.
        /// </summary>
        private AddinExpress.OL.ADXOlFormsCollectionItem adxOlFormsCollectionItem3;
        /// <summary>
        /// Every designer component is created with this container; GetContainer hands it out and
        /// creates an empty one if it is still null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Visual styles are enabled before InitializeComponent, so the forms and controls built
        /// afterwards use themed rendering.
        /// </summary>
        public AddinModule() : base()
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            System.Windows.Forms.Application.EnableVisualStyles();

            // InitializeComponent creates every component and wires the Outlook, ribbon, menu and
            // shortcut events to the handlers in this class, so none of those handlers runs before
            // this call.
            InitializeComponent();
        }

        //NOTE: The following procedure is required by the Designer
        //It can be modified using the Designer.  
        //Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
            this.adxOlFormsManager1 = new AddinExpress.OL.ADXOlFormsManager(this.components);
            this.adxOlFormsCollectionItem1 = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.adxOlFormsCollectionItem2 = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.adxOlFormsCollectionItem3 = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.adxOlExplorerMainMenu1 = new AddinExpress.MSO.ADXOlExplorerMainMenu(this.components);
            this.adxCommandBarPopup1 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.adxCommandBarButton1 = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxKeyboardShortcut1 = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
            this.adxKeyboardShortcut2 = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
            this.adxKeyboardShortcut3 = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
            this.adxKeyboardShortcut4 = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
            this.adxKeyboardShortcut5 = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
            this.adxKeyboardShortcut6 = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
            this.adxKeyboardShortcut7 = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
            this.adxKeyboardShortcut8 = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
            this.adxKeyboardShortcut9 = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
            this.adxRibbonTab1 = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup1 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonButtonConfigure = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButtonAbout = new AddinExpress.MSO.ADXRibbonButton(this.components);
            // 
            // adxOutlookEvents
            // 
            this.adxOutlookEvents.ItemSend += new AddinExpress.MSO.ADXOlItemSend_EventHandler(this.adxOutlookEvents_ItemSend);
            this.adxOutlookEvents.Startup += new System.EventHandler(this.adxOutlookEvents_Startup);
            this.adxOutlookEvents.NewInspector += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.adxOutlookEvents_NewInspector);
            this.adxOutlookEvents.NewExplorer += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_NewExplorer);
            this.adxOutlookEvents.ExplorerSelectionChange += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_ExplorerSelectionChange);
            this.adxOutlookEvents.ExplorerInlineResponse += new AddinExpress.MSO.ADXOlExplorerInlineResponse_EventHandler(this.adxOutlookEvents_ExplorerInlineResponse);
            this.adxOutlookEvents.ExplorerInlineResponseCloseEx += new AddinExpress.MSO.ADXOlExplorerInlineResponseCloseEx_EventHandler(this.adxOutlookEvents_ExplorerInlineResponseCloseEx);
            // 
            // adxOlFormsManager1
            // 
            this.adxOlFormsManager1.Items.Add(this.adxOlFormsCollectionItem1);
            this.adxOlFormsManager1.Items.Add(this.adxOlFormsCollectionItem2);
            this.adxOlFormsManager1.Items.Add(this.adxOlFormsCollectionItem3);
            this.adxOlFormsManager1.SetOwner(this);
            // 
            // adxOlFormsCollectionItem1
            // 
            this.adxOlFormsCollectionItem1.FormClassName = "ChangeSender.FormSendAs";
            this.adxOlFormsCollectionItem1.InspectorItemTypes = AddinExpress.OL.ADXOlInspectorItemTypes.olMailItem | AddinExpress.OL.ADXOlInspectorItemTypes.olPostItem | AddinExpress.OL.ADXOlInspectorItemTypes.olMeetingItem;
            this.adxOlFormsCollectionItem1.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.TopSubpane;
            this.adxOlFormsCollectionItem1.InspectorMode = AddinExpress.OL.ADXOlInspectorMode.Compose;
            this.adxOlFormsCollectionItem1.UseOfficeThemeForBackground = true;
            // 
            // adxOlFormsCollectionItem2
            // 
            this.adxOlFormsCollectionItem2.FormClassName = "ChangeSender.FormSentAs";
            this.adxOlFormsCollectionItem2.InspectorItemTypes = AddinExpress.OL.ADXOlInspectorItemTypes.olMailItem;
            this.adxOlFormsCollectionItem2.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.TopSubpane;
            this.adxOlFormsCollectionItem2.InspectorMode = AddinExpress.OL.ADXOlInspectorMode.Read;
            this.adxOlFormsCollectionItem2.UseOfficeThemeForBackground = true;
            // 
            // adxOlFormsCollectionItem3
            // 
            this.adxOlFormsCollectionItem3.ExplorerItemTypes = AddinExpress.OL.ADXOlExplorerItemTypes.olMailItem;
            this.adxOlFormsCollectionItem3.ExplorerLayout = AddinExpress.OL.ADXOlExplorerLayout.TopReadingPane;
            this.adxOlFormsCollectionItem3.FormClassName = "ChangeSender.FormSendAsInline";
            this.adxOlFormsCollectionItem3.UseOfficeThemeForBackground = true;
            // 
            // adxOlExplorerMainMenu1
            // 
            this.adxOlExplorerMainMenu1.CommandBarName = "Menu Bar";
            this.adxOlExplorerMainMenu1.CommandBarTag = "ac6d6350-bbab-4668-940b-ba3b01972a0b";
            this.adxOlExplorerMainMenu1.Controls.Add(this.adxCommandBarPopup1);
            this.adxOlExplorerMainMenu1.Temporary = true;
            this.adxOlExplorerMainMenu1.UpdateCounter = 3;
            this.adxOlExplorerMainMenu1.UseForRibbon = true;
            // 
            // adxCommandBarPopup1
            // 
            this.adxCommandBarPopup1.Caption = "?";
            this.adxCommandBarPopup1.Controls.Add(this.adxCommandBarButton1);
            this.adxCommandBarPopup1.ControlTag = "955eb1f3-1921-488b-a085-557e68934a87";
            this.adxCommandBarPopup1.Id = 30010;
            this.adxCommandBarPopup1.Temporary = true;
            this.adxCommandBarPopup1.UpdateCounter = 2;
            // 
            // adxCommandBarButton1
            // 
            this.adxCommandBarButton1.BeforeID = 927;
            this.adxCommandBarButton1.BeginGroup = true;
            this.adxCommandBarButton1.Caption = "About ChangeSender";
            this.adxCommandBarButton1.ControlTag = "86bdc100-2c3a-4fa7-a868-0542a73f2e0c";
            this.adxCommandBarButton1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCommandBarButton1.Temporary = true;
            this.adxCommandBarButton1.UpdateCounter = 7;
            this.adxCommandBarButton1.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarButton1_Click);
            // 
            // adxKeyboardShortcut1
            // 
            this.adxKeyboardShortcut1.ShortcutText = "Ctrl+1";
            this.adxKeyboardShortcut1.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.adxKeyboardShortcut1.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.adxKeyboardShortcut1_Action);
            // 
            // adxKeyboardShortcut2
            // 
            this.adxKeyboardShortcut2.ShortcutText = "Ctrl+2";
            this.adxKeyboardShortcut2.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.adxKeyboardShortcut2.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.adxKeyboardShortcut2_Action);
            // 
            // adxKeyboardShortcut3
            // 
            this.adxKeyboardShortcut3.ShortcutText = "Ctrl+3";
            this.adxKeyboardShortcut3.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.adxKeyboardShortcut3.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.adxKeyboardShortcut3_Action);
            // 
            // adxKeyboardShortcut4
            // 
            this.adxKeyboardShortcut4.ShortcutText = "Ctrl+4";
            this.adxKeyboardShortcut4.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.adxKeyboardShortcut4.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.adxKeyboardShortcut4_Action);
            // 
            // adxKeyboardShortcut5
            // 
            this.adxKeyboardShortcut5.ShortcutText = "Ctrl+5";
            this.adxKeyboardShortcut5.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.adxKeyboardShortcut5.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.adxKeyboardShortcut5_Action);
            // 
            // adxKeyboardShortcut6
            // 
            this.adxKeyboardShortcut6.ShortcutText = "Ctrl+6";
            this.adxKeyboardShortcut6.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.adxKeyboardShortcut6.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.adxKeyboardShortcut6_Action);
            // 
            // adxKeyboardShortcut7
            // 
            this.adxKeyboardShortcut7.ShortcutText = "Ctrl+7";
            this.adxKeyboardShortcut7.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.adxKeyboardShortcut7.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.adxKeyboardShortcut7_Action);
            // 
            // adxKeyboardShortcut8
            // 
            this.adxKeyboardShortcut8.ShortcutText = "Ctrl+8";
            this.adxKeyboardShortcut8.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.adxKeyboardShortcut8.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.adxKeyboardShortcut8_Action);
            // 
            // adxKeyboardShortcut9
            // 
            this.adxKeyboardShortcut9.ShortcutText = "Ctrl+9";
            this.adxKeyboardShortcut9.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.adxKeyboardShortcut9.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.adxKeyboardShortcut9_Action);
            // 
            // adxRibbonTab1
            // 
            this.adxRibbonTab1.Caption = "adxRibbonTab1";
            this.adxRibbonTab1.Controls.Add(this.adxRibbonGroup1);
            this.adxRibbonTab1.Id = "adxRibbonTab_64944103ca864738acc1c4b14561fb35";
            this.adxRibbonTab1.IdMso = "TabAddIns";
            this.adxRibbonTab1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;

            this.adxRibbonGroup1.Caption = "ChangeSender";
            this.adxRibbonGroup1.Controls.Add(this.adxRibbonButtonConfigure);
            this.adxRibbonGroup1.Controls.Add(this.adxRibbonButtonAbout);
            this.adxRibbonGroup1.Id = "adxRibbonGroup_a74995db6c6f450eba9aac39b7d90f4d";
            this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;

            this.adxRibbonButtonConfigure.Caption = "Configure";
            this.adxRibbonButtonConfigure.Id = "adxRibbonButton_dbeb4289cd064c9e8eb94250bb2ed664";
            this.adxRibbonButtonConfigure.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButtonConfigure.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButtonConfigure.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButtonConfigure_OnClick);
            this.adxRibbonButtonAbout.Caption = "About";
            this.adxRibbonButtonAbout.Id = "adxRibbonButton_6da71b0f482b47658d6438ccefdfcc0f";
            this.adxRibbonButtonAbout.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButtonAbout.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButtonAbout.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButtonAbout_OnClick);

            // 
            // AddinModule
            // 
            this.AddinName = "ChangeSender";
            this.Description = "Change your sender email address";
            this.HandleShortcuts = true;
            this.PageType = "ChangeSender.CSPropertyPage";
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
            this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinBeginShutdown);
        }

        /// <summary>
        /// A null container is replaced with a new empty one rather than returned.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }
        #endregion
        #region Add-in Express automatic code

        // Required by Add-in Express - do not modify
        // the methods within this region

        [System.Runtime.InteropServices.ComRegisterFunctionAttribute]
        public static void AddinRegister(System.Type t)
        {
            // Runs during COM registration of this type and defers entirely to the Add-in Express
            // routine.
            AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
        }

        [System.Runtime.InteropServices.ComUnregisterFunctionAttribute()]
        public static void AddinUnregister(System.Type t)
        {
            // Unregistration counterpart of AddinRegister.
            AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
        }

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        /// <summary>
        /// Returns the running module cast to this class, or null when the base instance is not an
        /// AddinModule. DoItemSend and the reply matching reach Settings and License through it.
        /// </summary>
        public static AddinModule CurrentInstance
        {
            get
            {
                return AddinExpress.MSO.ADXAddinModule.CurrentInstance as AddinModule;
            }
        }
        #endregion

        /// <summary>
        /// Assigned only in adxOutlookEvents_Startup. DoItemSend and the inspector and
        /// inline-response handlers call Is_valid on it.
        /// </summary>
        public Seldenix.Licensing License;
        /// <summary>
        /// Loaded with LoadSettings(true) at startup and reloaded with LoadSettings(false) for each
        /// new inspector or inline response, so configuration changes apply to the next mail
        /// without a restart.
        /// </summary>
        public cSettings Settings;
        public int Keyboard_Shortcut_was_pressed = 0;
        /// <summary>
        /// Serialises log, so two calls never rotate and rewrite the log file at the same time.
        /// </summary>
        private object fileLock = new Object();
        /// <summary>
        /// The last IPM.Note selected in an explorer outside the Outbox. The reply handlers read
        /// its TO, CC and x-changesender-recipients headers and its first recipient to decide which
        /// profile the new mail should come from.
        /// </summary>
        public Outlook.MailItem GlobalLastMail = null;
        /// <summary>
        /// Property-set GUID that SetHeader places in the MAPINAMEID when it resolves a header name
        /// to a property tag.
        /// </summary>
        private string PS_INTERNET_HEADERS = "{00020386-0000-0000-C000-000000000046}";

        /// <summary>
        /// Null when the host application is not an Outlook _Application object.
        /// </summary>
        public Outlook._Application OutlookApp
        {
            get { return this.HostApplication as Outlook._Application; }
        }

        /// <summary>
        /// Appends one timestamped line to ChangeSenderLoader.log in the roaming application-data
        /// folder. Each call rewrites the whole file so that it holds at most keeplines lines.
        /// </summary>
        public void log(string Comment)
        {
            // After the new entry is appended the file holds at most this many lines: up to 999
            // kept old lines plus the new one.
            int keeplines = 1000;
            lock (fileLock)
            {
                // Only IOException is caught, so a failed write is dropped silently; any other
                // exception type leaves the method.
                try
                {
                    string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string ipath = folderPath + @"\ChangeSenderLoader.log";
                    string oldPath = ipath + ".old";
                    // Creates the folder and an empty log on first use, so the move below always
                    // has a file to rename.
                    if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
                    if (!File.Exists(ipath)) File.CreateText(ipath).Close();

                    // A leftover .old file is removed first, because File.Move fails when the
                    // target exists. One retry follows after 500 ms; if that fails too, the move
                    // below raises an IOException, which is swallowed.
                    if (File.Exists(oldPath)) try { File.Delete(oldPath); } catch { Thread.Sleep(500); try { File.Delete(oldPath); } catch { } }
                    // The live log is renamed to .old and replaced by an empty file, which
                    // receives the kept tail and the new entry.
                    File.Move(ipath, oldPath); File.CreateText(ipath).Close();

                    // The first pass only counts the old file's lines, so the second pass knows
                    // where the kept tail begins.
                    int LineCount = 0; using (StreamReader sr = new StreamReader(oldPath)) { while (sr.ReadLine() != null) LineCount++; sr.Close(); }
                    using (StreamWriter outputFile = File.AppendText(ipath))
                    {
                        int icount = 0; using (StreamReader sr = new StreamReader(oldPath))
                        {
                            string s; while ((s = sr.ReadLine()) != null)
                            {
                                // Keeps lines whose index is strictly greater than LineCount minus
                                // keeplines. With 1500 old lines the copy starts at index 501 and
                                // keeps 999 lines. With exactly 1000 lines only index 0 is
                                // dropped. With 400 lines the bound is -600, so every line is
                                // kept.
                                if (icount > LineCount - keeplines) outputFile.WriteLine(s);
                                icount++;
                            }
                            sr.Close();
                        }
                        // The .old copy is removed once its tail has been copied, with the same
                        // single 500 ms retry.
                        try { File.Delete(oldPath); } catch { Thread.Sleep(500); try { File.Delete(oldPath); } catch { } }
                        // Each entry is DateTime.Now in the current culture's default format, then
                        // a colon, then the comment.
                        outputFile.WriteLine(System.DateTime.Now.ToString() + ":" + Comment);
                        outputFile.Flush();
                        outputFile.Close();
                    }
                }
                catch (System.IO.IOException) { }
            }
        }

        /// <summary>
        /// Shared handler for Ctrl+1 to Ctrl+9. When the compose pane is the current form, the
        /// digit selects a signature by zero-based index, so Ctrl+3 passes 2. Otherwise Ctrl+1 to
        /// Ctrl+5 switch the active explorer to the default Inbox, Calendar, Contacts, Tasks or
        /// Notes folder, and Ctrl+6 to Ctrl+9 do nothing.
        /// </summary>
        private void adxKeyboardShortcutX_Action(object sender, int signum)
        {
            AddinExpress.OL.ADXOlForm frm = this.adxOlFormsCollectionItem1.GetCurrentForm();
            if (frm != null)
            {
                (frm as ChangeSender.FormSendAs).Select_signature_by_number(signum - 1);
            }
            else
            {
                Outlook._Application OutlookApp = this.OutlookApp;
                // Any failure while switching folders, such as having no active explorer, is
                // swallowed, so the shortcut never raises into Outlook.
                try
                {
                    switch (signum)
                    {
                        case 1: OutlookApp.ActiveExplorer().CurrentFolder = OutlookApp.GetNamespace("MAPI").GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox); break;
                        case 2: OutlookApp.ActiveExplorer().CurrentFolder = OutlookApp.GetNamespace("MAPI").GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderCalendar); break;
                        case 3: OutlookApp.ActiveExplorer().CurrentFolder = OutlookApp.GetNamespace("MAPI").GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts); break;
                        case 4: OutlookApp.ActiveExplorer().CurrentFolder = OutlookApp.GetNamespace("MAPI").GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderTasks); break;
                        case 5: OutlookApp.ActiveExplorer().CurrentFolder = OutlookApp.GetNamespace("MAPI").GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderNotes); break;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Each wrapper only supplies its digit to the shared handler.
        /// </summary>
        private void adxKeyboardShortcut1_Action(object sender) { adxKeyboardShortcutX_Action(sender, 1); }
        private void adxKeyboardShortcut2_Action(object sender) { adxKeyboardShortcutX_Action(sender, 2); }
        private void adxKeyboardShortcut3_Action(object sender) { adxKeyboardShortcutX_Action(sender, 3); }
        private void adxKeyboardShortcut4_Action(object sender) { adxKeyboardShortcutX_Action(sender, 4); }
        private void adxKeyboardShortcut5_Action(object sender) { adxKeyboardShortcutX_Action(sender, 5); }
        private void adxKeyboardShortcut6_Action(object sender) { adxKeyboardShortcutX_Action(sender, 6); }
        private void adxKeyboardShortcut7_Action(object sender) { adxKeyboardShortcutX_Action(sender, 7); }
        private void adxKeyboardShortcut8_Action(object sender) { adxKeyboardShortcutX_Action(sender, 8); }
        private void adxKeyboardShortcut9_Action(object sender) { adxKeyboardShortcutX_Action(sender, 9); }

        /// <summary>
        /// Cancel is set to the negation of DoItemSend's result. Every return statement there
        /// yields true, so Cancel ends up false.
        /// </summary>
        private void adxOutlookEvents_ItemSend(object sender, AddinExpress.MSO.ADXOlItemSendEventArgs e)
        {
            e.Cancel = !DoItemSend(this, e.Item);
        }

        /// <summary>
        /// Stamps an outgoing mail with the chosen sender. The "Send as" user property, set earlier
        /// by the inspector or inline handler, is looked up among the configured profiles. The
        /// matching profile's combined string is then written to a "Sent as" user property and to
        /// the X-ChangeSender and X-Sender headers.
        /// </summary>
        internal bool DoItemSend(object sender, object item)
        {
            // When the add-in is disabled, hidden or unlicensed, the method returns before any
            // change, so the item goes out untouched.
            if (AddinModule.CurrentInstance.Settings.Disable_Addin) return true;
            if (AddinModule.CurrentInstance.Settings.Hide_Addin) return true;
            if (!AddinModule.CurrentInstance.License.Is_valid()) return true;

            // The trial warning is considered only after the licence check has passed.
            AddinModule.CurrentInstance.License.Maybe_warn_about_5_days_trial_left();

            // Items that are not MailItem objects skip the stamping and return true.
            if (item is Outlook.MailItem)
            {
                log("doitemsend");
                Outlook.MailItem mi1 = item as Outlook.MailItem;
                // When the item has no "Send as" property, only a log line is written.
                Outlook.UserProperty upsas = mi1.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                if (upsas != null)
                {
                    string combined_string = "";
                    string emailaddress = upsas.Value.ToString();
                    string sent_items_folder_ID = "";
                    string sent_items_folder_store_ID = "";
                    // An address that fails IsValidEmail leaves the item unchanged.
                    if (Seldenix.Email_Utilities.IsValidEmail(emailaddress))
                    {
                        // The first profile whose address equals the "Send as" value exactly,
                        // including case, supplies the values. With no match combined_string stays
                        // "", and that empty string is still written below.
                        foreach (cMailprofile o in AddinModule.CurrentInstance.Settings.Profiles)
                        {
                            if (o.emailaddress == emailaddress)
                            {
                                combined_string = o.combined_string();
                                sent_items_folder_ID = o.sent_items_folder_ID;
                                sent_items_folder_store_ID = o.sent_items_folder_store_ID;
                                break;
                            }
                        }

                        // The "Sent as" property is added only when it is missing, so a second
                        // pass overwrites the value instead of adding the property again.
                        if (mi1.UserProperties.Find("Sent as", Outlook.OlUserPropertyType.olText) == null) mi1.UserProperties.Add("Sent as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                        mi1.UserProperties.Item("Sent as").Value = combined_string;

                        // Both headers get the same combined string. SetHeader saves the message
                        // after each successful write, so this means two separate SetProps and
                        // SaveChanges rounds.
                        SetHeader(mi1.MAPIOBJECT, "X-ChangeSender", combined_string);
                        SetHeader(mi1.MAPIOBJECT, "X-Sender", combined_string);
                        mi1.Subject = mi1.Subject;
                        log("xchangesender " + combined_string);
                    }
                }
                else
                {
                    log("UPSendAs==null");
                }
            }
            return true;
        }

        /// <summary>
        /// Treats every value other than exactly "x86" as 64-bit, including AMD64 and a missing
        /// variable (null).
        /// </summary>
        bool Isx64()
        {
            string arch = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            if (arch == "x86") return false; else return true;
        }

        /// <summary>
        /// Writes headerName as a named string property under PS_INTERNET_HEADERS, then saves the
        /// message. Every failure is logged and swallowed, so a failed header write never stops a
        /// send. Null arguments return early with a log line.
        /// </summary>
        private void SetHeader(Object itemObj, string headerName, string _value)
        {
            try
            {
                if (itemObj == null) { log("SetHeader null item"); return; }
                if (headerName == null) { log("SetHeader null headerName"); return; }
                if (_value == null) { log("SetHeader " + headerName + " null value"); return; }
                log("SetHeader " + headerName + ": " + _value);

                // The Outlook MAPIOBJECT is used directly as an IMAPIProp; when that cast gives
                // null the method returns without a log line.
                IMAPIProp imapiprop = null; imapiprop = itemObj as IMAPIProp;
                if (imapiprop != null)
                {
                    // Every unmanaged pointer starts as IntPtr.Zero, so the finally block can tell
                    // which buffers were allocated and free only those.
                    IntPtr guid = IntPtr.Zero;
                    IntPtr name = IntPtr.Zero;
                    IntPtr value = IntPtr.Zero;
                    IntPtr olongs = IntPtr.Zero;
                    IntPtr propertyValueBuffer = IntPtr.Zero;
                    IntPtr propertyNameBuffer = IntPtr.Zero;
                    IntPtr props = IntPtr.Zero;
                    SPropValue sPropValue = new SPropValue();
                    MAPINAMEID mapiname = new MAPINAMEID();
                    try
                    {
                        // The MAPINAMEID gets a pointer to the property-set GUID and a pointer to
                        // the header name as a Unicode string. It is then copied into an unmanaged
                        // buffer that GetIDsFromNames reads.
                        System.Guid propertySet = new System.Guid(PS_INTERNET_HEADERS);
                        propertyNameBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(MAPINAMEID)));
                        guid = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(propertySet));
                        System.Runtime.InteropServices.Marshal.StructureToPtr(propertySet, guid, false);
                        mapiname.lpguid = guid;
                        mapiname.ulKind = 1;

                        name = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(headerName);
                        mapiname.lpwstrName = name;
                        System.Runtime.InteropServices.Marshal.StructureToPtr(mapiname, propertyNameBuffer, false);
                        log("SetHeader1");
                        // Asks for the tag of one named property. The olongs buffer comes back
                        // allocated by MAPI and is released with MAPIFreeBuffer in the finally
                        // block.
                        if (imapiprop.GetIDsFromNames(1, ref propertyNameBuffer, 2, out olongs) == MAPI.S_OK)
                        {
                            log("SetHeader2");
                            // The returned buffer starts with a 32-bit count followed by the tags.
                            // Any count other than 1 skips the write, and only the cleanup runs.
                            int count = System.Runtime.InteropServices.Marshal.ReadInt32(olongs);
                            log("count: " + count.ToString());
                            if (count == 1)
                            {
                                uint tag = 0;
                                // The first tag is read four bytes past the count; Isx64 only
                                // decides how the pointer is widened before the offset is added.
                                if (Isx64())
                                    tag = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(new IntPtr(olongs.ToInt64() + 4));
                                else
                                    tag = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(new IntPtr(olongs.ToInt32() + 4));
                                log("tag: " + tag.ToString());
                                // Keeps the high 16 bits of the tag and replaces the low 16 bits
                                // with PT_STRING8. A returned tag 0x8501xxxx therefore becomes
                                // 0x8501 combined with PT_STRING8, whatever type was reported.
                                tag = tag & 0xFFFF0000 | MAPI.PT_STRING8;
                                propertyValueBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(SPropValue)));
                                sPropValue.ulPropTag = tag;
                                sPropValue.dwAlignPad = 0;
                                // The value is marshalled as ANSI to match the PT_STRING8 type,
                                // and the SPropValue stores the pointer widened to 64 bits.
                                value = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(_value);
                                sPropValue.Value = value.ToInt64();

                                System.Runtime.InteropServices.Marshal.StructureToPtr(sPropValue, propertyValueBuffer, false);
                                try
                                {
                                    // SaveChanges is called only when SetProps succeeds. It keeps
                                    // the message open read-write, so a following SetHeader call
                                    // on the same MAPIOBJECT can still write.
                                    if (imapiprop.SetProps(1, propertyValueBuffer, out props) == MAPI.S_OK)
                                    {
                                        log("SetHeader3");
                                        try { if (imapiprop.SaveChanges(MAPI.KEEP_OPEN_READWRITE) == MAPI.S_OK) log("SaveChanges OK"); log("SetHeader4"); }
                                        catch (Exception exception3) { log("SaveChanges Exception"); log(exception3.ToString()); }
                                    }
                                }
                                catch (Exception exception2) { log("Exception in mail.SetProps(" + headerName + ", " + _value + ")"); log(exception2.ToString()); }
                            }
                        }
                    }
                    catch (Exception exception) { log("Outer exception in mail.SetProps(" + headerName + ", " + _value + ")"); log(exception.ToString()); }
                    finally
                    {
                        // The two MAPI-allocated buffers are freed with MAPIFreeBuffer64 or
                        // MAPIFreeBuffer, chosen by pointer size; the buffers this method
                        // allocated are freed with FreeHGlobal.
                        log("finally");
                        try
                        {
                            if (value != IntPtr.Zero) System.Runtime.InteropServices.Marshal.FreeHGlobal(value); log("SetHeader5");
                            if (propertyValueBuffer != IntPtr.Zero) { System.Runtime.InteropServices.Marshal.DestroyStructure(propertyValueBuffer, typeof(SPropValue)); System.Runtime.InteropServices.Marshal.FreeHGlobal(propertyValueBuffer); } log("SetHeader6");
                            if (olongs != IntPtr.Zero) if (IntPtr.Size == 8) MAPI.MAPIFreeBuffer64(olongs); else MAPI.MAPIFreeBuffer(olongs); log("SetHeader7");
                            if (props != IntPtr.Zero) if (IntPtr.Size == 8) MAPI.MAPIFreeBuffer64(props); else MAPI.MAPIFreeBuffer(props);
                            if (guid != IntPtr.Zero) { System.Runtime.InteropServices.Marshal.DestroyStructure(guid, typeof(System.Guid)); System.Runtime.InteropServices.Marshal.FreeHGlobal(guid); } log("SetHeader8");
                            if (name != IntPtr.Zero) System.Runtime.InteropServices.Marshal.FreeHGlobal(name); log("SetHeader9");
                            if (propertyNameBuffer != IntPtr.Zero) { System.Runtime.InteropServices.Marshal.DestroyStructure(propertyNameBuffer, typeof(MAPINAMEID)); System.Runtime.InteropServices.Marshal.FreeHGlobal(propertyNameBuffer); }
                        }
                        catch (Exception exception4) { log("and problem in finally too: "); log(exception4.ToString()); }
                    }
                }
            }
            catch (Exception exh) { log("Exception in SetHeader(" + headerName + ", " + _value + ")"); log(exh.ToString()); }
        }

        /// <summary>
        /// For each new inspector showing an unsent mail, sets its "Send as" property and reveals
        /// the compose pane. The default choice is fixedSenderNewEmail, then Admin_default_email,
        /// then the first profile's address. A non-empty subject replaces that default with
        /// fixedSender, and when the result is empty the reply matching below runs.
        /// </summary>
        private void adxOutlookEvents_NewInspector(object sender, object inspector, string folderName)
        {
            if (inspector is Outlook.Inspector)
            {
                // Settings are reloaded and the compose pane is enabled or disabled for each new
                // inspector, so a change to Hide_Addin takes effect with the next window.
                Settings.LoadSettings(false);
                adxOlFormsCollectionItem1.Enabled = !Settings.Hide_Addin;

                Outlook.Inspector i = inspector as Outlook.Inspector;
                if (i.CurrentItem is Outlook.MailItem)
                {
                    Outlook.MailItem m = i.CurrentItem as Outlook.MailItem;
                    // Mail that has already been sent and is opened for reading is left alone.
                    if (!m.Sent)
                    {
                        log("new mail, profiles: " + Settings.Profiles.Count.ToString());
                        string msubject = m.Subject;
                        string fromSender = Settings.fixedSenderNewEmail;
                        if ((fromSender == null) || (fromSender == "")) fromSender = Settings.Admin_default_email;
                        if ((fromSender == null) || (fromSender == "")) if (Settings.Profiles.Count > 0) fromSender = (Settings.Profiles[0] as cMailprofile).emailaddress;
                        // For example, subject "RE: plans" with an empty fixedSender gives
                        // fromSender "", which sends control to the GlobalLastMail branches; an
                        // empty subject keeps the default chain's result.
                        if (msubject != null && msubject != "") fromSender = Settings.fixedSender;

                        AddinExpress.OL.ADXOlForm itmF;
                        // Any failure while choosing or writing the sender is swallowed, so the
                        // pane below is still revealed.
                        try
                        {
                            // A non-empty choice is written straight to "Send as", and the
                            // property is added first when it is missing.
                            if (fromSender != "")
                            {
                                if (m.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText) == null) m.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                                m.UserProperties.Item("Send as").Value = fromSender;
                                log("fixedSender: " + fromSender);

                            }
                            else if (this.GlobalLastMail == null)
                            {
                                // With no previously selected mail there is nothing to match, so
                                // the default chain runs again and its result, possibly "", is
                                // written.
                                fromSender = Settings.fixedSenderNewEmail;
                                if ((fromSender == null) || (fromSender == "")) fromSender = Settings.Admin_default_email;
                                if ((fromSender == null) || (fromSender == "")) if (Settings.Profiles.Count > 0) fromSender = (Settings.Profiles[0] as cMailprofile).emailaddress;
                                if (m.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText) == null) m.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                                m.UserProperties.Item("Send as").Value = fromSender;
                                log("reply no orig: " + fromSender);

                            }
                            else
                            {
                                Boolean found = false;

                                // GetHeader returns "" rather than null when a header is absent,
                                // so ToLower always has a string to work on.
                                ArrayList mailaddresses = Seldenix.Email_Utilities.Parse_Mailaddresses(GetHeader(this.GlobalLastMail.MAPIOBJECT, "TO").ToLower());
                                mailaddresses.AddRange(Seldenix.Email_Utilities.Parse_Mailaddresses(GetHeader(this.GlobalLastMail.MAPIOBJECT, "CC").ToLower()));
                                String xsender = GetHeader(this.GlobalLastMail.MAPIOBJECT, "x-changesender-recipients").ToLower();
                                foreach (string s in mailaddresses)
                                {
                                    foreach (cMailprofile o in AddinModule.CurrentInstance.Settings.Profiles)
                                    {
                                        if (o.emailaddress.ToLower() == s.ToLower())
                                        {
                                            found = true;
                                            if (m.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText) == null) m.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                                            m.UserProperties.Item("Send as").Value = o.emailaddress;
                                            log("foundfrom: " + o.emailaddress);
                                            break;
                                        }
                                    }
                                    // Stops at the first address that matches any profile, so TO
                                    // addresses take precedence over CC addresses.
                                    if (found) break;
                                }

                                if (!found)
                                {
                                    foreach (cMailprofile o in AddinModule.CurrentInstance.Settings.Profiles)
                                    {
                                        if (o.emailaddress.ToLower() == xsender.ToLower())
                                        {
                                            found = true;
                                            if (m.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText) == null) m.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                                            m.UserProperties.Item("Send as").Value = o.emailaddress;
                                            log("foundxheader: " + o.emailaddress);
                                            break;
                                        }
                                    }
                                    if (!found)
                                    {
                                        // Outlook recipient collections are 1-based, so Item(1) is
                                        // the first recipient.
                                        string origrecip = this.GlobalLastMail.Recipients.Item(1).Address;
                                        if (Seldenix.Email_Utilities.IsValidEmail(origrecip))
                                        {
                                            foreach (cMailprofile o in AddinModule.CurrentInstance.Settings.Profiles)
                                            {
                                                if (o.emailaddress.ToLower() == origrecip.ToLower())
                                                {
                                                    found = true;
                                                    if (m.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText) == null) m.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                                                    m.UserProperties.Item("Send as").Value = o.emailaddress;
                                                    log("foundorigreceip: " + o.emailaddress);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception wh) { };

                        // Finds the first pane instance that is hidden or has zero height. It is
                        // revealed at a height of 42 only when the add-in is not disabled and the
                        // licence is valid.
                        itmF = null;
                        for (int itmI = 0; itmI < adxOlFormsCollectionItem1.FormInstanceCount; itmI++)
                        {
                            if (adxOlFormsCollectionItem1.FormInstances(itmI).Visible == false ||
                                    adxOlFormsCollectionItem1.FormInstances(itmI).Height == 0)
                            {
                                itmF = adxOlFormsCollectionItem1.FormInstances(itmI);
                                break;
                            }
                        }
                        if (itmF != null && !Settings.Disable_Addin && License.Is_valid())
                        {
                            itmF.Visible = true;
                            itmF.Height = 42;
                            itmF.Show();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records the last plain mail item selected in any folder other than the Outbox as
        /// GlobalLastMail; every error is swallowed.
        /// </summary>
        private void adxOutlookEvents_ExplorerSelectionChange(object sender, object explorer)
        {
            try
            {
                if (explorer != null)
                {
                    Outlook.MAPIFolder folder = ((Outlook.Explorer)explorer).CurrentFolder;
                    Outlook.MAPIFolder outbox = OutlookApp.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderOutbox);
                    // Selections in the Outbox leave GlobalLastMail as it was.
                    if (folder.EntryID == outbox.EntryID) { return; }

                    Outlook.Explorer ExplorerObject = (Outlook.Explorer)explorer;
                    Outlook.Selection collection = ExplorerObject.Selection;

                    try
                    {
                        if (collection != null)
                        {
                            // Selection indices are 1-based. With several mail items selected, the
                            // last IPM.Note in the selection wins.
                            for (int i = 1; i <= collection.Count; i++)
                            {
                                Outlook.MailItem MsgObject = (collection.Item(i) as Outlook.MailItem);
                                // Only message class "IPM.Note" counts, so other mail classes
                                // never replace GlobalLastMail.
                                if ((MsgObject.MessageClass.ToString() == "IPM.Note"))
                                {
                                    GlobalLastMail = MsgObject;

                                    GetHeader(this.GlobalLastMail.MAPIOBJECT, "TO");
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (collection != null)
                        {
                            // The Selection wrapper is released whether or not the loop threw.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(collection);
                        }
                    }
                }
            }catch{}
        }

        /// <summary>
        /// Builds Settings and License, warns or shows the expired dialog depending on licence
        /// state, validates online when it is due, and saves settings once at the end.
        /// </summary>
        private void adxOutlookEvents_Startup(object sender, EventArgs e)
        {
            log("Startup");
            Settings = new cSettings();
            Settings.LoadSettings(true);
            License = new Seldenix.Licensing("CHGSNDRA", Settings);
            bool okay = License.At_Program_Start();
            if (okay) log("licensed"); else log("unlicensed");
            // Both licence dialogs are skipped when the add-in is disabled.
            if (!Settings.Disable_Addin)
            {
                if (!okay)
                {
                    log("trialexpired");
                    TrialExpiredForm tef = new TrialExpiredForm();
                    tef.ShowDialog();
                }
                else
                {
                    License.Maybe_warn_about_5_days_trial_left();
                }
            }

            // This flag is set on every start and persisted by the SaveSettings call below.
            Settings.Warned_user_about_server_component = true;
            var lastValiDateTime = Seldenix.LicensingWithoutUI.Timestring_to_DateTime(Settings.Last_Validation);
            var dateTimeOffsetDifference = DateTime.Now - lastValiDateTime;
            // Days counts whole days, so 10 days 23 hours does not trigger validation and 11 days
            // does. A failed validation clears Activationcode and shows the expired dialog.
            if (dateTimeOffsetDifference.Days > 10)
            {
                log("needvalidation");
                if (!License.Validate_license_online())
                {
                    log("failed");
                    Settings.Activationcode = "";
                    TrialExpiredForm tef = new TrialExpiredForm();
                    tef.ShowDialog();
                }
                DateTime d1 = DateTime.Now;
                // Last_Validation is stamped after every attempt, successful or not, as a
                // four-digit year, two-digit month and two-digit day with no separators. The next
                // online check therefore comes only after more than 10 further days.
                Settings.Last_Validation = string.Format("{0}{1}{2}", d1.Year.ToString("D4"), d1.Month.ToString("D2"), d1.Day.ToString("D2"));
            }

            // The single save point for every change made above.
            Settings.SaveSettings();
        }

        /// <summary>
        /// Uses the same sender choice as adxOutlookEvents_NewInspector, but for a reply written in
        /// the reading pane. The chosen address is also kept in fromSender and passed to each
        /// inline pane's listbox.
        /// </summary>
        private void adxOutlookEvents_ExplorerInlineResponse(object sender, object itemObject)
        {
            log("ExplorerInlineResponse");
            if (itemObject is Outlook._MailItem)
            {
                Outlook._MailItem m = itemObject as Outlook._MailItem;
                Settings.LoadSettings(false);
                // Here the pane's visibility also checks Hide_Addin before it is shown.
                adxOlFormsCollectionItem3.Enabled = !Settings.Hide_Addin;
                if (!m.Sent)
                {
                    // Stays "" when no branch finds an address, and that "" is what Fill_Listbox
                    // receives.
                    String fromSender = "";
                    log("new mail, profiles: " + Settings.Profiles.Count.ToString());
                    string msubject = m.Subject;
                    string fromSender2 = Settings.fixedSenderNewEmail;
                    if ((fromSender2 == null) || (fromSender2 == "")) fromSender2 = Settings.Admin_default_email;
                    if ((fromSender2 == null) || (fromSender2 == "")) if (Settings.Profiles.Count > 0) fromSender2 = (Settings.Profiles[0] as cMailprofile).emailaddress;
                    if (msubject != null && msubject != "") fromSender2 = Settings.fixedSender;

                    AddinExpress.OL.ADXOlForm itmF;
                    try
                    {
                        if (fromSender2 != "")
                        {
                            if (m.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText) == null) m.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                            m.UserProperties.Item("Send as").Value = fromSender2;
                            log("fixedSender: " + fromSender2);
                            fromSender=fromSender2;

                        }
                        else if (this.GlobalLastMail == null)
                        {
                            fromSender2 = Settings.fixedSenderNewEmail;
                            if ((fromSender2 == null) || (fromSender2 == "")) fromSender2 = Settings.Admin_default_email;
                            if ((fromSender2 == null) || (fromSender2 == "")) if (Settings.Profiles.Count > 0) fromSender2 = (Settings.Profiles[0] as cMailprofile).emailaddress;
                            if (m.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText) == null) m.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                            m.UserProperties.Item("Send as").Value = fromSender2;
                            log("reply no orig: " + fromSender2);
                                fromSender=fromSender2;

                        }
                        else
                        {
                            Boolean found = false;

                            ArrayList mailaddresses = Seldenix.Email_Utilities.Parse_Mailaddresses(GetHeader(this.GlobalLastMail.MAPIOBJECT, "TO").ToLower());
                            mailaddresses.AddRange(Seldenix.Email_Utilities.Parse_Mailaddresses(GetHeader(this.GlobalLastMail.MAPIOBJECT, "CC").ToLower()));
                            String xsender = GetHeader(this.GlobalLastMail.MAPIOBJECT, "x-changesender-recipients").ToLower();
                            foreach (string s in mailaddresses)
                            {
                                foreach (cMailprofile o in AddinModule.CurrentInstance.Settings.Profiles)
                                {
                                    if (o.emailaddress.ToLower() == s.ToLower())
                                    {
                                        found = true;
                                        if (m.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText) == null) m.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                                        m.UserProperties.Item("Send as").Value = o.emailaddress;
                                        log("foundfrom: " + o.emailaddress);
                                        fromSender=o.emailaddress;
                                        break;
                                    }
                                }
                                if (found) break;
                            }

                            if (!found)
                            {
                                foreach (cMailprofile o in AddinModule.CurrentInstance.Settings.Profiles)
                                {
                                    if (o.emailaddress.ToLower() == xsender.ToLower())
                                    {
                                        found = true;
                                        if (m.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText) == null) m.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                                        m.UserProperties.Item("Send as").Value = o.emailaddress;
                                        log("foundxheader: " + o.emailaddress);
                                        fromSender=o.emailaddress;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    string origrecip = this.GlobalLastMail.Recipients.Item(1).Address;
                                    if (Seldenix.Email_Utilities.IsValidEmail(origrecip))
                                    {
                                        foreach (cMailprofile o in AddinModule.CurrentInstance.Settings.Profiles)
                                        {
                                            if (o.emailaddress.ToLower() == origrecip.ToLower())
                                            {
                                                found = true;
                                                if (m.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText) == null) m.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                                                m.UserProperties.Item("Send as").Value = o.emailaddress;
                                                log("foundorigreceip: " + o.emailaddress);
                                        fromSender=o.emailaddress;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception wh) { };

                    // Every instance of the inline pane is shown at a height of 42 and filled, not
                    // only the first hidden one as in the inspector handler.
                    itmF = null;
                    for (int itmI = 0; itmI < adxOlFormsCollectionItem3.FormInstanceCount; itmI++)
                    {
                        itmF = adxOlFormsCollectionItem3.FormInstances(itmI);
                        if (itmF != null && !Settings.Disable_Addin && !Settings.Hide_Addin && License.Is_valid())
                        {
                            itmF.Visible = true;
                            itmF.Height =42;
                            itmF.Show();
                            (itmF as ChangeSender.FormSendAsInline).Fill_Listbox(fromSender);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the string property with tag 0x007D001E from the MAPI message behind an Outlook
        /// MAPIOBJECT. Returns "" on any failure.
        /// </summary>
        private static string GetInternetHeaders(Object mapiObject)
        {
            string sInternetHeaders = string.Empty;
            IntPtr pResult = IntPtr.Zero;
            IntPtr pUnk = IntPtr.Zero;
            try
            {
                // QueryInterface asks for the interface identified by iidMessage. The original
                // IUnknown is released straight away, and the queried pointer is released at the
                // end.
                IntPtr pIUnk = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(mapiObject);
                System.Guid iidMessage = new System.Guid(0x00020303, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46);
                System.Runtime.InteropServices.Marshal.QueryInterface(pIUnk, ref iidMessage, out pUnk);
                System.Runtime.InteropServices.Marshal.Release(pIUnk);
                if (!(pUnk == IntPtr.Zero))
                {
                    // HrGetOneProp allocates the result buffer; the pointer-size check picks the
                    // 64-bit import.
                    if (System.IntPtr.Size == 8) MAPI.HrGetOneProp64(pUnk, 0x007D001E, out pResult); else MAPI.HrGetOneProp(pUnk, 0x007D001E, out pResult);

                    // The Value field of the returned SPropValue holds a pointer, which is read as
                    // an ANSI string.
                    sInternetHeaders = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new System.IntPtr(((SPropValue)System.Runtime.InteropServices.Marshal.PtrToStructure(pResult, typeof(SPropValue))).Value));
                }
            }
            catch { }
            // Cleanup runs after the catch, so the MAPI buffer and the queried pointer are
            // released even when reading failed.
            if (pResult != IntPtr.Zero) if (System.IntPtr.Size == 8) MAPI.MAPIFreeBuffer64(pResult); else MAPI.MAPIFreeBuffer(pResult);
            if (!(pUnk == IntPtr.Zero)) System.Runtime.InteropServices.Marshal.Release(pUnk);
            return sInternetHeaders;
        }

        /// <summary>
        /// Returns the value of the last header line named headername, matched case-insensitively,
        /// with folded continuation lines joined by spaces. The result is always lower case, and ""
        /// when the header is absent.
        /// </summary>
        public static string GetHeader(Object mapiObject, string headername)
        {
            string sInternet_Headers = GetInternetHeaders(mapiObject);
            // Lowercasing the whole block makes the name match case-insensitive, but it also
            // lowercases every returned value.
            String[] sPerLineInternetHeader = sInternet_Headers.ToLower().Split('\n');
            String h = "", header_value = "", header_value_buffer = "";
            foreach (string ws in sPerLineInternetHeader)
            {
                try
                {
                    String sPerLineInternetHeaderA = ws.Replace("\r", "");
                    // Lines shorter than three characters, such as the blank line that ends the
                    // headers, are skipped.
                    if (sPerLineInternetHeaderA.Length < 3) continue;
                    if (sPerLineInternetHeaderA[0] == ' ' || sPerLineInternetHeaderA[0] == '\t' || sPerLineInternetHeaderA.IndexOf(':') < 0)
                    {
                        // Continuation line
                        header_value_buffer = header_value_buffer + " " + sPerLineInternetHeaderA;
                    }
                    else
                    {
                        // h keeps its value through continuation lines, so the comparison below
                        // refreshes header_value after each folded line too.
                        h = sPerLineInternetHeaderA.Substring(0, sPerLineInternetHeaderA.IndexOf(':')).Trim();
                        header_value_buffer = "";
                        if (sPerLineInternetHeaderA.IndexOf(':') + 2 < sPerLineInternetHeaderA.Length) header_value_buffer = sPerLineInternetHeaderA.Substring((sPerLineInternetHeaderA.IndexOf(':') + 2));
                    }
                    // A later header with the same name overwrites an earlier one.
                    if (h == headername.ToLower()) header_value = header_value_buffer;
                }
                catch { }
            }
            return header_value;
        }

        /// <summary>
        /// The explorer menu item opens the modal About box.
        /// </summary>
        private void adxCommandBarButton1_Click(object sender)
        {
            AboutBox f1 = new AboutBox();
            f1.ShowDialog();
        }

        /// <summary>
        /// Connects itemsEvents to the default Sent Items folder once the add-in has finished
        /// starting.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            itemsEvents = new OutlookItemsEventsClass(this);
            itemsEvents.ConnectTo(AddinExpress.MSO.ADXOlDefaultFolders.adxolFolderSentMail, true);
        }

        private void AddinModule_AddinBeginShutdown(object sender, EventArgs e)
        {
            // Skipped when itemsEvents was never created.
            if (null != itemsEvents)
            {
                itemsEvents.RemoveConnection();
                itemsEvents.Dispose();
            }

        }

        /// <summary>
        /// Opens the modal configuration dialog with a reference to the Outlook application.
        /// </summary>
        private void adxRibbonButtonConfigure_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            FormConfiguration f = new FormConfiguration();
            f.app = this.OutlookApp;
            f.ShowDialog();
        }

        private void adxRibbonButtonAbout_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            AboutBox f1 = new AboutBox();
            f1.ShowDialog();
        }

        /// <summary>
        /// When an inline response closes, only the first visible inline pane is hidden; any
        /// further visible instances stay as they are.
        /// </summary>
        private void adxOutlookEvents_ExplorerInlineResponseCloseEx(object sender, object sourceObject)
        {
            AddinExpress.OL.ADXOlForm itmF1 = null;
            for (int itmI = 0; itmI < adxOlFormsCollectionItem3.FormInstanceCount; itmI++)
            {
                if (adxOlFormsCollectionItem3.FormInstances(itmI).Visible)
                {
                    itmF1 = adxOlFormsCollectionItem3.FormInstances(itmI);
                    break;
                }
            }
            if (itmF1 != null) itmF1.Hide();
        }

        /// <summary>
        /// A new explorer window hides the first visible inline pane, the same way as closing an
        /// inline response does.
        /// </summary>
        private void adxOutlookEvents_NewExplorer(object sender, object explorer)
        {
            AddinExpress.OL.ADXOlForm itmF1 = null;
            for (int itmI = 0; itmI < adxOlFormsCollectionItem3.FormInstanceCount; itmI++)
            {
                if (adxOlFormsCollectionItem3.FormInstances(itmI).Visible)
                {
                    itmF1 = adxOlFormsCollectionItem3.FormInstances(itmI);
                    break;
                }
            }
            if (itmF1 != null) itmF1.Hide();
        }
    }
}
