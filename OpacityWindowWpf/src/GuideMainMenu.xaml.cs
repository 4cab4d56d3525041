/*
 * Hosts a borderless, transparent, non-resizable guide window whose pages are user controls. The
 * constructor creates one instance of every page, keeps each in a static field, and wires the page
 * events to private handlers. Those handlers re-raise the events as this window's own StepClicked,
 * SupportClicked, HideClicked and CheckChanged events, so the owner subscribes once here rather
 * than to each page. Page display runs through Switcher, which is pointed at this window, and
 * ShowPage variants make the window visible if it is hidden.
 */
using OpacityWindowWpf.Translation;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.Globalization;

namespace OpacityWindowWpf
{
    /// <summary>
    /// Interaction logic for GuideMainMenu.xaml
    /// </summary>
    public partial class GuideMainMenu : Window
    {
        /// <summary>
        /// Pages are static, so they outlive any one window, and each construction of GuideMainMenu
        /// replaces them with new instances. After that, the new instances forward their events
        /// only to the newest window. Pages created by an earlier window keep their old
        /// subscriptions but are no longer reachable through these fields.
        /// </summary>
        public static GuideStatus GuideStatus;
        public static GuideStatus2Nd GuideStatus2Nd;
        public static GuideStatus3Rd GuideStatus3Rd;
        public static GuideStatusSupport4Th GuideStatusSupport4Th;
        public static GuideUserPass GuideUserPass;
        public static GuideUserPass2Nd GuideUserPass2Nd;
        public static GuideUserPass3Rd GuideUserPass3Rd;
        public static GuideUserPassSupport4Th GuideUserPassSupport4Th;
        public static GuideLoginsVault GuideLoginsVault;
        public static GuideLoginsVaultSupport3Rd GuideLoginsVaultSupport3Rd;
        public static GuideProfile GuideProfile;
        public static GuideProfileSupport2Nd GuideProfileSupport2Nd;        
        public static GuideBrowsers GuideBrowsers;
        public static GuideBrowsers2Nd GuideBrowsers2Nd;
        public static GuideBrowsersSupport GuideBrowsersSupport;
        public static GuideDocuments GuideDocuments;
        public static GuideDocuments2Nd GuideDocuments2Nd;
        public static GuideDocuments3Rd GuideDocuments3Rd;
        public static GuideDocumentsSupport GuideDocumentsSupport;
        public static GuideDocumentsVault GuideDocumentsVault;
        public static GuideDocumentsVaultSupport GuideDocumentsVaultSupport;
        public static GuideTracking GuideTracking;
        public static GuideTracking2Nd GuideTracking2Nd;
        public static GuideTracking3Rd GuideTracking3Rd;
        public static GuideTrackingSupport GuideTrackingSupport;
        public static GuideDarkWeb GuideDarkWeb;
        public static GuideDarkWeb2Nd GuideDarkWeb2Nd;
        public static GuideDarkWebSupport GuideDarkWebSupport;
        public static GuideDarkWebEmailResult GuideDarkWebEmailResult;
        public static GuideDarkWebPasswordResult GuideDarkWebPasswordResult;
        public static GuideAVProtection GuideAVProtection;
        public static GuideAVProtection2Nd GuideAVProtection2Nd;
        public static GuideAVProtectionSupport3Rd GuideAVProtectionSupport3Rd;
        public static GuideVpn GuideVpn;
        public static GuideVpn2Nd GuideVpn2Nd;
        public static GuideVpn3Rd GuideVpn3Rd;
        public static GuideVpnSupport4Th GuideVpnSupport4Th;
        /// <summary>
        /// The field name carries the 1St suffix, but the type is plain GuideSettings.
        /// </summary>
        public static GuideSettings GuideSettings1St;
        public static GuideSettings2Nd GuideSettings2Nd;
        public static GuideSettings2NdSupport GuideSettings2NdSupport;        
        public static GuideSettings3Rd GuideSettings3Rd;
        public static GuideSettings3RdSupport GuideSettings3RdSupport;
        public static GuideSettings4Th GuideSettings4Th;
        public static GuideSettings4ThSupport GuideSettings4ThSupport;
        public static GuideEmpty GuideEmpty;

        /// <summary>
        /// Static and overwritten by every constructor call, so it holds the culture name passed to
        /// the most recently built window.
        /// </summary>
        public static String Lang;
        /// <summary>
        /// Not assigned anywhere in this class.
        /// </summary>
        public static String LabelName;


        
        /// <summary>
        /// Raised with the step number that a page passed through its Next or Back event. This
        /// window does not interpret the number.
        /// </summary>
        public delegate void Step(int step);
        public event Step StepClicked;
        /// <summary>
        /// Carries the page control handed over by a support page's Support event.
        /// </summary>
        public delegate void Support(UserControl userControl);
        public event Support SupportClicked;

        /// <summary>
        /// Raised when any page, including the two dark-web result pages, raises its HidePanel
        /// event.
        /// </summary>
        public delegate void HidePanel();
        public event HidePanel HideClicked;

        /// <summary>
        /// Only GuideStatus feeds this event; no other page's checkbox is wired to it.
        /// </summary>
        public delegate void CheckBoxStateChanged(bool isChecked);
        public event CheckBoxStateChanged CheckChanged;


        /// <summary>
        /// The lang value must be a culture name that CultureInfo accepts, or the constructor
        /// throws before any page is created.
        /// </summary>
        public GuideMainMenu(String lang)
        {
            InitializeComponent();
            Lang = lang;
            // The culture is set before any page is constructed, so strings that pages read from
            // Strings while being built come out in this language.
            Strings.Culture = new System.Globalization.CultureInfo(lang);
            // Removing window chrome is required for AllowsTransparency = true. WPF throws if
            // transparency is enabled on a window with a non-None style once the window is shown.
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            ShowInTaskbar = false;
            // Handled in preview so Alt+F4 is intercepted before the window processes it.
            PreviewKeyDown += OnPreviewKeyDown;
            
            // Registers this instance as the target that Switcher works with. A later
            // GuideMainMenu replaces the registration.
            Switcher.PageSwitcher = this;            
            // Every page below follows one pattern: Next and Back both route to StepClickedPanel,
            // so listeners see only a step number, not its direction. HidePanel routes to
            // HideClickedPanel.
            GuideStatus = new GuideStatus();
            GuideStatus.NextClicked +=new GuideStatus.Next(StepClickedPanel);
            GuideStatus.BackClicked +=new GuideStatus.Back(StepClickedPanel);
            GuideStatus.HideClicked +=new GuideStatus.HidePanel(HideClickedPanel);
            // GuideStatus is the only page whose checkbox change is forwarded. SetCheckBoxValue
            // also relies on this instance existing.
            GuideStatus.CheckChanged +=new GuideStatus.CheckBoxCheckChanged(CheckBoxStateChangedEvent);


            GuideStatus2Nd = new GuideStatus2Nd();
            GuideStatus2Nd.NextClicked += new GuideStatus2Nd.Next(StepClickedPanel);
            GuideStatus2Nd.BackClicked += new GuideStatus2Nd.Back(StepClickedPanel);
            GuideStatus2Nd.HideClicked += new GuideStatus2Nd.HidePanel(HideClickedPanel);

            GuideStatus3Rd = new GuideStatus3Rd();
            GuideStatus3Rd.NextClicked += new GuideStatus3Rd.Next(StepClickedPanel);
            GuideStatus3Rd.BackClicked += new GuideStatus3Rd.Back(StepClickedPanel);
            GuideStatus3Rd.HideClicked += new GuideStatus3Rd.HidePanel(HideClickedPanel);

            // Pages whose type name contains Support also expose a Support event, which is routed
            // to OnSupportClicked. The other pages get only Next, Back and Hide.
            GuideStatusSupport4Th = new GuideStatusSupport4Th();
            GuideStatusSupport4Th.NextClicked += new GuideStatusSupport4Th.Next(StepClickedPanel);
            GuideStatusSupport4Th.BackClicked += new GuideStatusSupport4Th.Back(StepClickedPanel);
            GuideStatusSupport4Th.HideClicked += new GuideStatusSupport4Th.HidePanel(HideClickedPanel);
            GuideStatusSupport4Th.SupportClicked += new GuideStatusSupport4Th.Support(OnSupportClicked);

            GuideUserPass = new GuideUserPass();
            GuideUserPass.NextClicked += new GuideUserPass.Next(StepClickedPanel);
            GuideUserPass.BackClicked += new GuideUserPass.Back(StepClickedPanel);
            GuideUserPass.HideClicked += new GuideUserPass.HidePanel(HideClickedPanel);

            GuideUserPass2Nd = new GuideUserPass2Nd();
            GuideUserPass2Nd.NextClicked += new GuideUserPass2Nd.Next(StepClickedPanel);
            GuideUserPass2Nd.BackClicked += new GuideUserPass2Nd.Back(StepClickedPanel);
            GuideUserPass2Nd.HideClicked += new GuideUserPass2Nd.HidePanel(HideClickedPanel);

            GuideUserPass3Rd = new GuideUserPass3Rd();
            GuideUserPass3Rd.NextClicked += new GuideUserPass3Rd.Next(StepClickedPanel);
            GuideUserPass3Rd.BackClicked += new GuideUserPass3Rd.Back(StepClickedPanel);
            GuideUserPass3Rd.HideClicked += new GuideUserPass3Rd.HidePanel(HideClickedPanel);

            GuideUserPassSupport4Th = new GuideUserPassSupport4Th();
            GuideUserPassSupport4Th.NextClicked += new GuideUserPassSupport4Th.Next(StepClickedPanel);
            GuideUserPassSupport4Th.BackClicked += new GuideUserPassSupport4Th.Back(StepClickedPanel);
            GuideUserPassSupport4Th.HideClicked += new GuideUserPassSupport4Th.HidePanel(HideClickedPanel);
            GuideUserPassSupport4Th.SupportClicked += new GuideUserPassSupport4Th.Support(OnSupportClicked);

            GuideLoginsVault = new GuideLoginsVault();
            GuideLoginsVault.NextClicked += new GuideLoginsVault.Next(StepClickedPanel);
            GuideLoginsVault.BackClicked += new GuideLoginsVault.Back(StepClickedPanel);
            GuideLoginsVault.HideClicked += new GuideLoginsVault.HidePanel(HideClickedPanel);

            GuideLoginsVaultSupport3Rd = new GuideLoginsVaultSupport3Rd();
            GuideLoginsVaultSupport3Rd.NextClicked += new GuideLoginsVaultSupport3Rd.Next(StepClickedPanel);
            GuideLoginsVaultSupport3Rd.BackClicked += new GuideLoginsVaultSupport3Rd.Back(StepClickedPanel);
            GuideLoginsVaultSupport3Rd.HideClicked += new GuideLoginsVaultSupport3Rd.HidePanel(HideClickedPanel);
            GuideLoginsVaultSupport3Rd.SupportClicked += new GuideLoginsVaultSupport3Rd.Support(OnSupportClicked);

            GuideProfile = new GuideProfile();
            GuideProfile.NextClicked += new GuideProfile.Next(StepClickedPanel);
            GuideProfile.BackClicked += new GuideProfile.Back(StepClickedPanel);
            GuideProfile.HideClicked += new GuideProfile.HidePanel(HideClickedPanel);

            GuideProfileSupport2Nd = new GuideProfileSupport2Nd();
            GuideProfileSupport2Nd.NextClicked += new GuideProfileSupport2Nd.Next(StepClickedPanel);
            GuideProfileSupport2Nd.BackClicked += new GuideProfileSupport2Nd.Back(StepClickedPanel);
            GuideProfileSupport2Nd.HideClicked += new GuideProfileSupport2Nd.HidePanel(HideClickedPanel);
            GuideProfileSupport2Nd.SupportClicked += new GuideProfileSupport2Nd.Support(OnSupportClicked);
            
            GuideBrowsers = new GuideBrowsers();
            GuideBrowsers.NextClicked += new GuideBrowsers.Next(StepClickedPanel);
            GuideBrowsers.BackClicked += new GuideBrowsers.Back(StepClickedPanel);
            GuideBrowsers.HideClicked += new GuideBrowsers.HidePanel(HideClickedPanel);

            GuideBrowsers2Nd = new GuideBrowsers2Nd();
            GuideBrowsers2Nd.NextClicked += new GuideBrowsers2Nd.Next(StepClickedPanel);
            GuideBrowsers2Nd.BackClicked += new GuideBrowsers2Nd.Back(StepClickedPanel);
            GuideBrowsers2Nd.HideClicked += new GuideBrowsers2Nd.HidePanel(HideClickedPanel);

            GuideBrowsersSupport = new GuideBrowsersSupport();
            GuideBrowsersSupport.NextClicked += new GuideBrowsersSupport.Next(StepClickedPanel);
            GuideBrowsersSupport.BackClicked += new GuideBrowsersSupport.Back(StepClickedPanel);
            GuideBrowsersSupport.HideClicked += new GuideBrowsersSupport.HidePanel(HideClickedPanel);
            GuideBrowsersSupport.SupportClicked += new GuideBrowsersSupport.Support(OnSupportClicked);

            GuideDocuments = new GuideDocuments();
            GuideDocuments.NextClicked += new GuideDocuments.Next(StepClickedPanel);
            GuideDocuments.BackClicked += new GuideDocuments.Back(StepClickedPanel);
            GuideDocuments.HideClicked += new GuideDocuments.HidePanel(HideClickedPanel);

            GuideDocuments2Nd = new GuideDocuments2Nd();
            GuideDocuments2Nd.NextClicked += new GuideDocuments2Nd.Next(StepClickedPanel);
            GuideDocuments2Nd.BackClicked += new GuideDocuments2Nd.Back(StepClickedPanel);
            GuideDocuments2Nd.HideClicked += new GuideDocuments2Nd.HidePanel(HideClickedPanel);

            GuideDocuments3Rd = new GuideDocuments3Rd();
            GuideDocuments3Rd.NextClicked += new GuideDocuments3Rd.Next(StepClickedPanel);
            GuideDocuments3Rd.BackClicked += new GuideDocuments3Rd.Back(StepClickedPanel);
            GuideDocuments3Rd.HideClicked += new GuideDocuments3Rd.HidePanel(HideClickedPanel);

            GuideDocumentsSupport = new GuideDocumentsSupport();
            GuideDocumentsSupport.NextClicked += new GuideDocumentsSupport.Next(StepClickedPanel);
            GuideDocumentsSupport.BackClicked += new GuideDocumentsSupport.Back(StepClickedPanel);
            GuideDocumentsSupport.HideClicked += new GuideDocumentsSupport.HidePanel(HideClickedPanel);
            GuideDocumentsSupport.SupportClicked += new GuideDocumentsSupport.Support(OnSupportClicked);

            GuideDocumentsVault = new GuideDocumentsVault();
            GuideDocumentsVault.NextClicked += new GuideDocumentsVault.Next(StepClickedPanel);
            GuideDocumentsVault.BackClicked += new GuideDocumentsVault.Back(StepClickedPanel);
            GuideDocumentsVault.HideClicked += new GuideDocumentsVault.HidePanel(HideClickedPanel);

            GuideDocumentsVaultSupport = new GuideDocumentsVaultSupport();
            GuideDocumentsVaultSupport.NextClicked += new GuideDocumentsVaultSupport.Next(StepClickedPanel);
            GuideDocumentsVaultSupport.BackClicked += new GuideDocumentsVaultSupport.Back(StepClickedPanel);
            GuideDocumentsVaultSupport.HideClicked += new GuideDocumentsVaultSupport.HidePanel(HideClickedPanel);
            GuideDocumentsVaultSupport.SupportClicked += new GuideDocumentsVaultSupport.Support(OnSupportClicked);

            GuideTracking = new GuideTracking();
            GuideTracking.NextClicked += new GuideTracking.Next(StepClickedPanel);
            GuideTracking.BackClicked += new GuideTracking.Back(StepClickedPanel);
            GuideTracking.HideClicked += new GuideTracking.HidePanel(HideClickedPanel);

            GuideTracking2Nd = new GuideTracking2Nd();
            GuideTracking2Nd.NextClicked += new GuideTracking2Nd.Next(StepClickedPanel);
            GuideTracking2Nd.BackClicked += new GuideTracking2Nd.Back(StepClickedPanel);
            GuideTracking2Nd.HideClicked += new GuideTracking2Nd.HidePanel(HideClickedPanel);

            GuideTracking3Rd = new GuideTracking3Rd();
            GuideTracking3Rd.NextClicked += new GuideTracking3Rd.Next(StepClickedPanel);
            GuideTracking3Rd.BackClicked += new GuideTracking3Rd.Back(StepClickedPanel);
            GuideTracking3Rd.HideClicked += new GuideTracking3Rd.HidePanel(HideClickedPanel);

            GuideTrackingSupport = new GuideTrackingSupport();
            GuideTrackingSupport.NextClicked += new GuideTrackingSupport.Next(StepClickedPanel);
            GuideTrackingSupport.BackClicked += new GuideTrackingSupport.Back(StepClickedPanel);
            GuideTrackingSupport.HideClicked += new GuideTrackingSupport.HidePanel(HideClickedPanel);
            GuideTrackingSupport.SupportClicked += new GuideTrackingSupport.Support(OnSupportClicked);

            GuideDarkWeb = new GuideDarkWeb();
            GuideDarkWeb.NextClicked += new GuideDarkWeb.Next(StepClickedPanel);
            GuideDarkWeb.BackClicked += new GuideDarkWeb.Back(StepClickedPanel);
            GuideDarkWeb.HideClicked += new GuideDarkWeb.HidePanel(HideClickedPanel);

            GuideDarkWeb2Nd = new GuideDarkWeb2Nd();
            GuideDarkWeb2Nd.NextClicked += new GuideDarkWeb2Nd.Next(StepClickedPanel);
            GuideDarkWeb2Nd.BackClicked += new GuideDarkWeb2Nd.Back(StepClickedPanel);
            GuideDarkWeb2Nd.HideClicked += new GuideDarkWeb2Nd.HidePanel(HideClickedPanel);

            GuideDarkWebSupport = new GuideDarkWebSupport();
            GuideDarkWebSupport.NextClicked += new GuideDarkWebSupport.Next(StepClickedPanel);
            GuideDarkWebSupport.BackClicked += new GuideDarkWebSupport.Back(StepClickedPanel);
            GuideDarkWebSupport.HideClicked += new GuideDarkWebSupport.HidePanel(HideClickedPanel);
            GuideDarkWebSupport.SupportClicked += new GuideDarkWebSupport.Support(OnSupportClicked);

            // The two result pages are wired for Hide only, so they cannot raise StepClicked or
            // SupportClicked through this window.
            GuideDarkWebEmailResult = new GuideDarkWebEmailResult();
            GuideDarkWebEmailResult.HideClicked += new GuideDarkWebEmailResult.HidePanel(HideClickedPanel);

            GuideDarkWebPasswordResult = new GuideDarkWebPasswordResult();
            GuideDarkWebPasswordResult.HideClicked += new GuideDarkWebPasswordResult.HidePanel(HideClickedPanel);

            GuideAVProtection = new GuideAVProtection();
            GuideAVProtection.NextClicked += new GuideAVProtection.Next(StepClickedPanel);
            GuideAVProtection.BackClicked += new GuideAVProtection.Back(StepClickedPanel);
            GuideAVProtection.HideClicked += new GuideAVProtection.HidePanel(HideClickedPanel);

            GuideAVProtection2Nd = new GuideAVProtection2Nd();
            GuideAVProtection2Nd.NextClicked += new GuideAVProtection2Nd.Next(StepClickedPanel);
            GuideAVProtection2Nd.BackClicked += new GuideAVProtection2Nd.Back(StepClickedPanel);
            GuideAVProtection2Nd.HideClicked += new GuideAVProtection2Nd.HidePanel(HideClickedPanel);

            GuideAVProtectionSupport3Rd = new GuideAVProtectionSupport3Rd();
            GuideAVProtectionSupport3Rd.NextClicked += new GuideAVProtectionSupport3Rd.Next(StepClickedPanel);
            GuideAVProtectionSupport3Rd.BackClicked += new GuideAVProtectionSupport3Rd.Back(StepClickedPanel);
            GuideAVProtectionSupport3Rd.HideClicked += new GuideAVProtectionSupport3Rd.HidePanel(HideClickedPanel);
            GuideAVProtectionSupport3Rd.SupportClicked += new GuideAVProtectionSupport3Rd.Support(OnSupportClicked);

            GuideVpn = new GuideVpn();
            GuideVpn.NextClicked += new GuideVpn.Next(StepClickedPanel);
            GuideVpn.BackClicked += new GuideVpn.Back(StepClickedPanel);
            GuideVpn.HideClicked += new GuideVpn.HidePanel(HideClickedPanel);

            GuideVpn2Nd = new GuideVpn2Nd();
            GuideVpn2Nd.NextClicked += new GuideVpn2Nd.Next(StepClickedPanel);
            GuideVpn2Nd.BackClicked += new GuideVpn2Nd.Back(StepClickedPanel);
            GuideVpn2Nd.HideClicked += new GuideVpn2Nd.HidePanel(HideClickedPanel);

            GuideVpn3Rd = new GuideVpn3Rd();
            GuideVpn3Rd.NextClicked += new GuideVpn3Rd.Next(StepClickedPanel);
            GuideVpn3Rd.BackClicked += new GuideVpn3Rd.Back(StepClickedPanel);
            GuideVpn3Rd.HideClicked += new GuideVpn3Rd.HidePanel(HideClickedPanel);

            GuideVpnSupport4Th = new GuideVpnSupport4Th();
            GuideVpnSupport4Th.NextClicked += new GuideVpnSupport4Th.Next(StepClickedPanel);
            GuideVpnSupport4Th.BackClicked += new GuideVpnSupport4Th.Back(StepClickedPanel);
            GuideVpnSupport4Th.HideClicked += new GuideVpnSupport4Th.HidePanel(HideClickedPanel);
            GuideVpnSupport4Th.SupportClicked += new GuideVpnSupport4Th.Support(OnSupportClicked);

            GuideSettings1St = new GuideSettings();
            GuideSettings1St.BackClicked += new GuideSettings.Back(StepClickedPanel);
            GuideSettings1St.NextClicked += new GuideSettings.Next(StepClickedPanel);
            GuideSettings1St.HideClicked += new GuideSettings.HidePanel(HideClickedPanel);

            GuideSettings2Nd = new GuideSettings2Nd();
            GuideSettings2Nd.BackClicked += new GuideSettings2Nd.Back(StepClickedPanel);
            GuideSettings2Nd.NextClicked += new GuideSettings2Nd.Next(StepClickedPanel);
            GuideSettings2Nd.HideClicked += new GuideSettings2Nd.HidePanel(HideClickedPanel);

            GuideSettings2NdSupport = new GuideSettings2NdSupport();
            GuideSettings2NdSupport.NextClicked += new GuideSettings2NdSupport.Next(StepClickedPanel);
            GuideSettings2NdSupport.BackClicked += new GuideSettings2NdSupport.Back(StepClickedPanel);
            GuideSettings2NdSupport.HideClicked += new GuideSettings2NdSupport.HidePanel(HideClickedPanel);
            GuideSettings2NdSupport.SupportClicked += new GuideSettings2NdSupport.Support(OnSupportClicked);

            GuideSettings3Rd = new GuideSettings3Rd();
            GuideSettings3Rd.BackClicked += new GuideSettings3Rd.Back(StepClickedPanel);
            GuideSettings3Rd.NextClicked += new GuideSettings3Rd.Next(StepClickedPanel);
            GuideSettings3Rd.HideClicked += new GuideSettings3Rd.HidePanel(HideClickedPanel);

            GuideSettings3RdSupport = new GuideSettings3RdSupport();
            GuideSettings3RdSupport.NextClicked += new GuideSettings3RdSupport.Next(StepClickedPanel);
            GuideSettings3RdSupport.BackClicked += new GuideSettings3RdSupport.Back(StepClickedPanel);
            GuideSettings3RdSupport.HideClicked += new GuideSettings3RdSupport.HidePanel(HideClickedPanel);
            GuideSettings3RdSupport.SupportClicked += new GuideSettings3RdSupport.Support(OnSupportClicked);


            GuideSettings4Th = new GuideSettings4Th();
            GuideSettings4Th.BackClicked += new GuideSettings4Th.Back(StepClickedPanel);
            GuideSettings4Th.NextClicked += new GuideSettings4Th.Next(StepClickedPanel);
            GuideSettings4Th.HideClicked += new GuideSettings4Th.HidePanel(HideClickedPanel);

            GuideSettings4ThSupport = new GuideSettings4ThSupport();
            GuideSettings4ThSupport.NextClicked += new GuideSettings4ThSupport.Next(StepClickedPanel);
            GuideSettings4ThSupport.BackClicked += new GuideSettings4ThSupport.Back(StepClickedPanel);
            GuideSettings4ThSupport.HideClicked += new GuideSettings4ThSupport.HidePanel(HideClickedPanel);
            GuideSettings4ThSupport.SupportClicked += new GuideSettings4ThSupport.Support(OnSupportClicked);

            // GuideEmpty gets no handlers, so showing it raises none of this window's events.
            GuideEmpty = new GuideEmpty();
          

            // Set last, after the window style and the pages are in place.
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
           
        }
        /// <summary>
        /// Each private handler below re-raises the matching public event only when something is
        /// subscribed, so an unhandled page event is silently dropped instead of throwing a null
        /// reference.
        /// </summary>
        private void CheckBoxStateChangedEvent(bool isChecked)
        {
            if (CheckChanged != null)
            {
                CheckChanged(isChecked);
            }
        }

        private void HideClickedPanel()
        {
            if (HideClicked != null)
                HideClicked();
        }
        /// <summary>
        /// The step value is passed through unchanged, whether it came from a Next or a Back click.
        /// </summary>
        private void StepClickedPanel(int step)
        {
            if (StepClicked != null)
                StepClicked(step);
        }
        /// <summary>
        /// Forwards the control the support page supplied, which lets the listener decide where to
        /// show it.
        /// </summary>
        private void OnSupportClicked(UserControl userControl)
        {
            if (SupportClicked != null)
                SupportClicked(userControl);
        }


        /// <summary>
        /// Replaces the window's whole content with the page.
        /// </summary>
        public void Navigate(UserControl nextPage)
        {
            // Clearing first makes the following assignment a real property change even when
            // nextPage is already the current content.
            this.Content = null;
            this.Content = nextPage;


        }
        /// <summary>
        /// The state goes only to pages implementing ISwitchable. A page without that interface is
        /// set as content, and then the window is closed.
        /// </summary>
        public void Navigate(UserControl nextPage, object state)
        {
            this.Content = nextPage;
            // The content is already assigned before the cast, so ForwardedObjectState runs while
            // the page is hosted in this window.
            ISwitchable s = nextPage as ISwitchable;
            if (s != null)
                s.ForwardedObjectState(state);
            else
                Close();
        }
        /// <summary>
        /// Lets callers show a page and raise the window in one call, whether or not the window is
        /// currently visible.
        /// </summary>
        public void ShowPage(UserControl pageControl)
        {
            Switcher.Switch(pageControl);
            // Show is skipped when the window is already visible. Only hidden or collapsed windows
            // are shown.
            if (Visibility != Visibility.Visible)
                Show();
            // Activate runs in every case, so an already visible window is still brought to the
            // foreground.
            Activate();

        }
        /// <summary>
        /// Builds a fresh GuideProfile each time instead of reusing the instance made in the
        /// constructor. The new instance replaces the static field before it is shown.
        /// </summary>
        public void ShowPageProfile()
        {
            // The new instance is wired for Next, Back and Hide only, matching the constructor's
            // wiring of GuideProfile.
            GuideProfile = new GuideProfile();
            GuideProfile.NextClicked += new GuideProfile.Next(StepClickedPanel);
            GuideProfile.BackClicked += new GuideProfile.Back(StepClickedPanel);
            GuideProfile.HideClicked += new GuideProfile.HidePanel(HideClickedPanel);
            // Switching happens after the handlers are attached, so events raised once the page is
            // displayed already reach this window.
            Switcher.Switch(GuideProfile);
            if (Visibility != Visibility.Visible)
                Show();
            Activate();
        }
        /// <summary>
        /// Unlike ShowPage, this does not call Activate, so a window that is already visible is not
        /// brought to the front.
        /// </summary>
        public void ShowPageCustom(UserControl pageControl, object state)
        {
            // The state is passed on to Switcher together with the page.
            Switcher.Switch(pageControl, state);
            if (Visibility != Visibility.Visible)
                Show();

        }
        /// <summary>
        /// Suppresses Alt+F4 so the user cannot close the guide from the keyboard. Closing goes
        /// through CloseWindow or Navigate instead.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // WPF reports Alt+F4 as Key.System with the real key in SystemKey. Checking e.Key ==
            // Key.F4 alone would never match.
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clearing Content detaches the current page, which lives in a static field and outlives
        /// this window, before the window closes.
        /// </summary>
        public void CloseWindow()
        {
            Content = null;
            Close();
        }

        /// <summary>
        /// The flag is inverted for the "do not show again" box. For example, passing true leaves
        /// the box unchecked, and passing false checks it.
        /// </summary>
        public void SetCheckBoxValue(Boolean showWizardGuide)
        {
            // This writes to the GuideStatus instance currently held in the static field, which
            // the most recent constructor call created.
            GuideStatus.chkDoNotShowAgain.IsChecked = !showWizardGuide;
        }
    }
}
