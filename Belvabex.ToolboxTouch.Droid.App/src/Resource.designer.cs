#pragma warning disable 1591

namespace Belvabex.ToolboxTouch.Droid.App {
	
	
	public partial class Resource {
		
		public partial class Id {
			
			public const int accelerate = 2131362413;
			
			public const int accessibility_action_clickable_span = 2131362414;
			
			public const int accessibility_custom_action_0 = 2131362415;
			
			public const int accessibility_custom_action_1 = 2131362416;
			
			public const int accessibility_custom_action_10 = 2131362417;
			
			public const int accessibility_custom_action_11 = 2131362418;
			
			public const int accessibility_custom_action_12 = 2131362419;
			
			public const int accessibility_custom_action_13 = 2131362420;
			
			public const int accessibility_custom_action_14 = 2131362421;
			
			public const int accessibility_custom_action_15 = 2131362422;
			
			public const int accessibility_custom_action_16 = 2131362423;
			
			public const int accessibility_custom_action_17 = 2131362424;
			
			public const int accessibility_custom_action_18 = 2131362425;
			
			public const int accessibility_custom_action_19 = 2131362426;
			
			public const int accessibility_custom_action_2 = 2131362427;
			
			public const int accessibility_custom_action_20 = 2131362428;
			
			public const int accessibility_custom_action_21 = 2131362429;
			
			public const int accessibility_custom_action_22 = 2131362430;
			
			public const int accessibility_custom_action_23 = 2131362431;
			
			public const int accessibility_custom_action_24 = 2131362432;
			
			public const int accessibility_custom_action_25 = 2131362433;
			
			public const int accessibility_custom_action_26 = 2131362434;
			
			public const int accessibility_custom_action_27 = 2131362435;
			
			public const int accessibility_custom_action_28 = 2131362436;
			
			public const int accessibility_custom_action_29 = 2131362437;
			
			public const int accessibility_custom_action_3 = 2131362438;
			
			public const int accessibility_custom_action_30 = 2131362439;
			
			public const int accessibility_custom_action_31 = 2131362440;
			
			public const int accessibility_custom_action_4 = 2131362441;
			
			public const int accessibility_custom_action_5 = 2131362442;
			
			public const int accessibility_custom_action_6 = 2131362443;
			
			public const int accessibility_custom_action_7 = 2131362444;
			
			public const int accessibility_custom_action_8 = 2131362445;
			
			public const int accessibility_custom_action_9 = 2131362446;
			
			public const int AccountManager = 2131361793;
			
			public const int AccountManagerFE = 2131361794;
			
			public const int action0 = 2131362447;
			
			public const int actions = 2131362483;
			
			public const int action_bar = 2131362457;
			
			public const int action_bar_activity_content = 2131362458;
			
			public const int action_bar_container = 2131362459;
			
			public const int action_bar_root = 2131362460;
			
			public const int action_bar_spinner = 2131362461;
			
			public const int action_bar_subtitle = 2131362462;
			
			public const int action_bar_title = 2131362463;
			
			public const int action_bluetooth = 2131362464;
			
			public const int action_close = 2131362465;
			
			public const int action_container = 2131362466;
			
			public const int action_context_bar = 2131362467;
			
			public const int action_divider = 2131362468;
			
			public const int action_download = 2131362469;
			
			public const int action_FleetDetailsBack = 2131362448;
			
			public const int action_FleetsNearBy = 2131362449;
			
			public const int action_image = 2131362470;
			
			public const int action_Inspect = 2131362450;
			
			public const int action_inspect_vehicle = 2131362471;
			
			public const int action_MainEdit = 2131362451;
			
			public const int action_MainSearch = 2131362452;
			
			public const int action_menu_divider = 2131362472;
			
			public const int action_menu_presenter = 2131362473;
			
			public const int action_mode_bar = 2131362474;
			
			public const int action_mode_bar_stub = 2131362475;
			
			public const int action_mode_close_button = 2131362476;
			
			public const int action_qr_scan = 2131362477;
			
			public const int action_refresh = 2131362478;
			
			public const int action_RefreshFleet = 2131362453;
			
			public const int action_save = 2131362479;
			
			public const int action_SaveTireRegistration = 2131362454;
			
			public const int action_sendemail = 2131362480;
			
			public const int action_SingleItem = 2131362455;
			
			public const int action_text = 2131362481;
			
			public const int action_TirematicsEquipped = 2131362456;
			
			public const int action_tireMenu = 2131362482;
			
			public const int activitiesListView = 2131362484;
			
			public const int activitiesObjective = 2131362485;
			
			public const int activitiesRelativeLayout = 2131362486;
			
			public const int activity_chooser_view_content = 2131362487;
			
			public const int activity_main = 2131362488;
			
			public const int add = 2131362489;
			
			public const int addmaintenancepolicy_AxlePressureMismatch = 2131362504;
			
			public const int addmaintenancepolicy_CriticalLimit = 2131362505;
			
			public const int addmaintenancepolicy_MaxDaysBetweenInspection = 2131362506;
			
			public const int addmaintenancepolicy_PolicyName = 2131362507;
			
			public const int addmaintenancepolicy_PressureMismatch = 2131362508;
			
			public const int addmaintenancepolicy_tireSizes = 2131362510;
			
			public const int addmaintenancepolicy_vehicle = 2131362511;
			
			public const int addmaintenancepolicy_WarningLimit = 2131362509;
			
			public const int addPolicyAxle_criticalPressure = 2131362491;
			
			public const int addPolicyAxle_pressure = 2131362492;
			
			public const int addPolicyAxle_PullPoint = 2131362490;
			
			public const int addPolicyAxle_vehicleLayout = 2131362493;
			
			public const int address_advanced_search = 2131362512;
			
			public const int addScrappedInspectionGroup_dateDivider = 2131362494;
			
			public const int addScrappedInspectionGroup_dateLabel = 2131362495;
			
			public const int addScrappedInspectionGroup_dateLayout = 2131362496;
			
			public const int addScrappedInspectionGroup_dateValue = 2131362497;
			
			public const int addScrappedInspectionGroup_participantDivider = 2131362498;
			
			public const int addScrappedInspectionGroup_participantLabel = 2131362499;
			
			public const int addScrappedInspectionGroup_participantLayout = 2131362500;
			
			public const int addScrappedInspectionGroup_participantValue = 2131362501;
			
			public const int addScrappedInspectionGroup_toolbar = 2131362502;
			
			public const int addyardcheck_airpressureDivider = 2131362516;
			
			public const int addyardcheck_airPressureLayout = 2131362515;
			
			public const int addyardcheck_arrow = 2131362517;
			
			public const int addyardcheck_controlscontainer = 2131362518;
			
			public const int addyardcheck_dateLabel = 2131362519;
			
			public const int addyardcheck_datelayout = 2131362520;
			
			public const int addyardcheck_datesContainer = 2131362521;
			
			public const int addyardcheck_datevalue = 2131362522;
			
			public const int addyardcheck_depthLabel = 2131362523;
			
			public const int addyardcheck_depthvalue = 2131362524;
			
			public const int addyardcheck_lastdivider = 2131362525;
			
			public const int addyardcheck_participantDivider = 2131362526;
			
			public const int addyardcheck_participantLabel = 2131362527;
			
			public const int addyardcheck_Participantlayout = 2131362513;
			
			public const int addyardcheck_participantvalue = 2131362528;
			
			public const int addyardcheck_pressureLabel = 2131362529;
			
			public const int addyardcheck_pressurevalue = 2131362530;
			
			public const int addyardcheck_shareSurveyLabel = 2131362531;
			
			public const int addyardcheck_shareSurveyLayout = 2131362532;
			
			public const int addyardcheck_shareSurveyValue = 2131362533;
			
			public const int addyardcheck_surveydivider = 2131362534;
			
			public const int addyardcheck_treadDepthDivider = 2131362535;
			
			public const int addyardcheck_TreadDepthlayout = 2131362514;
			
			public const int add_sensor_button = 2131362503;
			
			public const int adjust_height = 2131362536;
			
			public const int adjust_width = 2131362537;
			
			public const int advanced_search_button = 2131362538;
			
			public const int advanced_search_layout = 2131362539;
			
			public const int alertTitle = 2131362540;
			
			public const int aligned = 2131362541;
			
			public const int all = 2131362542;
			
			public const int AllowretreadCheckBox = 2131361797;
			
			public const int AllowRetreadLabel = 2131361795;
			
			public const int AllowRetreadLayout = 2131361796;
			
			public const int alpha = 2131362543;
			
			public const int ALT = 2131361792;
			
			public const int always = 2131362544;
			
			public const int animateToEnd = 2131362545;
			
			public const int animateToStart = 2131362546;
			
			public const int appbar = 2131362548;
			
			public const int appBarLayout = 2131362547;
			
			public const int appbarsubtitle = 2131362549;
			
			public const int asConfigured = 2131362550;
			
			public const int AssignedCompany = 2131361798;
			
			public const int associated_position_header = 2131362551;
			
			public const int async = 2131362552;
			
			public const int auto = 2131362553;
			
			public const int autoComplete = 2131362554;
			
			public const int autoCompleteToEnd = 2131362555;
			
			public const int autoCompleteToStart = 2131362556;
			
			public const int axleDetailsCopyNextButton = 2131362557;
			
			public const int axledetailsListview = 2131362558;
			
			public const int barrier = 2131362559;
			
			public const int baseline = 2131362561;
			
			public const int BaseSelectionListItem_Checkmark = 2131361801;
			
			public const int BaseSelectionListItem_ImagePlaceholder = 2131361802;
			
			public const int BaseSelectionListItem_Title = 2131361803;
			
			public const int BaseSelectionPage_FooterActionButton = 2131361804;
			
			public const int BaseSelectionPage_FooterActionButtonDivider = 2131361805;
			
			public const int BaseSelectionPage_HeaderActionButton = 2131361806;
			
			public const int BaseSelectionPage_HeaderActionButtonDivider = 2131361807;
			
			public const int baseselection_listview = 2131362562;
			
			public const int baseselection_noresultstext = 2131362563;
			
			public const int baseselection_searchLayout = 2131362564;
			
			public const int baseselection_searchText = 2131362565;
			
			public const int baseselection_title = 2131362566;
			
			public const int base_selection_list = 2131362560;
			
			public const int basic_search_layout = 2131362567;
			
			public const int beginning = 2131362569;
			
			public const int beginOnFirstDraw = 2131362568;
			
			public const int BillingTypeDescription = 2131361808;
			
			public const int blocking = 2131362570;
			
			public const int bottom = 2131362571;
			
			public const int bottomLayout = 2131362572;
			
			public const int bottom_container = 2131362573;
			
			public const int BOTTOM_END = 2131361799;
			
			public const int bottom_navigation = 2131362574;
			
			public const int bottom_navigation_container = 2131362575;
			
			public const int BOTTOM_START = 2131361800;
			
			public const int bounce = 2131362576;
			
			public const int browser_actions_header_text = 2131362577;
			
			public const int browser_actions_menu_items = 2131362580;
			
			public const int browser_actions_menu_item_icon = 2131362578;
			
			public const int browser_actions_menu_item_text = 2131362579;
			
			public const int browser_actions_menu_view = 2131362581;
			
			public const int BsShare = 2131361809;
			
			public const int btnBrowse = 2131362582;
			
			public const int btnCamera = 2131362583;
			
			public const int btnDelete = 2131362584;
			
			public const int btnProbeConnect = 2131362585;
			
			public const int btnProbeInformation = 2131362586;
			
			public const int btnRfidLock = 2131362587;
			
			public const int btnTireMaticsDongleConnect = 2131362588;
			
			public const int btn_left_guide = 2131362589;
			
			public const int btn_right_guide = 2131362590;
			
			public const int btn_signin = 2131362591;
			
			public const int businessType = 2131362592;
			
			public const int busyIndicatorProgressBar = 2131362593;
			
			public const int buttonDivider = 2131362594;
			
			public const int buttonPanel = 2131362595;
			
			public const int cache_measures = 2131362596;
			
			public const int cancel_action = 2131362597;
			
			public const int cancel_button = 2131362598;
			
			public const int casingContainerGuideline = 2131362599;
			
			public const int center = 2131362600;
			
			public const int center_horizontal = 2131362601;
			
			public const int center_vertical = 2131362602;
			
			public const int chain = 2131362603;
			
			public const int chains = 2131362604;
			
			public const int checkbox = 2131362605;
			
			public const int @checked = 2131362606;
			
			public const int chip = 2131362607;
			
			public const int chip_group = 2131362608;
			
			public const int chronometer = 2131362609;
			
			public const int city_advanced_search = 2131362610;
			
			public const int clear_text = 2131362611;
			
			public const int clip_horizontal = 2131362612;
			
			public const int clip_vertical = 2131362613;
			
			public const int close_advanced_search_button = 2131362614;
			
			public const int collapseActionView = 2131362615;
			
			public const int compliancebox = 2131362616;
			
			public const int conditions = 2131362617;
			
			public const int confirm_button = 2131362618;
			
			public const int contactscontactName = 2131362623;
			
			public const int contactsImage = 2131362619;
			
			public const int contactsImageFrame = 2131362620;
			
			public const int contactsLinearLayout1 = 2131362621;
			
			public const int contactsListView = 2131362622;
			
			public const int container = 2131362624;
			
			public const int content = 2131362625;
			
			public const int contentFrame = 2131362626;
			
			public const int contentPanel = 2131362627;
			
			public const int coordinator = 2131362628;
			
			public const int copy_vehicle_maintext = 2131362629;
			
			public const int cos = 2131362630;
			
			public const int Country = 2131361811;
			
			public const int CriticalLayout = 2131361812;
			
			public const int CTRL = 2131361810;
			
			public const int custom = 2131362631;
			
			public const int customPanel = 2131362632;
			
			public const int customTabLayout = 2131362633;
			
			public const int cut = 2131362634;
			
			public const int dark = 2131362635;
			
			public const int date_picker_actions = 2131362636;
			
			public const int decelerate = 2131362637;
			
			public const int decelerateAndComplete = 2131362638;
			
			public const int decor_content_parent = 2131362639;
			
			public const int default_activity_button = 2131362640;
			
			public const int deltaRelative = 2131362641;
			
			public const int dependency_ordering = 2131362642;
			
			public const int depotItemAccountNumber = 2131362643;
			
			public const int depotItemBottomLayout = 2131362644;
			
			public const int depotItemCityState = 2131362645;
			
			public const int depotItemNameTextView = 2131362646;
			
			public const int depotItemStreetAddress = 2131362647;
			
			public const int depotNameTextView = 2131362648;
			
			public const int depotsListView = 2131362649;
			
			public const int depotsRelativeLayout = 2131362650;
			
			public const int design_bottom_sheet = 2131362651;
			
			public const int design_menu_item_action_area = 2131362652;
			
			public const int design_menu_item_action_area_stub = 2131362653;
			
			public const int design_menu_item_text = 2131362654;
			
			public const int design_navigation_view = 2131362655;
			
			public const int detailContainerGuideline = 2131362656;
			
			public const int detailDivider = 2131362657;
			
			public const int detailDivider2 = 2131362658;
			
			public const int dialog_button = 2131362659;
			
			public const int dimensions = 2131362660;
			
			public const int direct = 2131362661;
			
			public const int disableHome = 2131362662;
			
			public const int disablePostScroll = 2131362663;
			
			public const int disableScroll = 2131362664;
			
			public const int divider = 2131362665;
			
			public const int done = 2131362666;
			
			public const int dragDown = 2131362667;
			
			public const int dragEnd = 2131362668;
			
			public const int dragLeft = 2131362669;
			
			public const int dragRight = 2131362670;
			
			public const int dragStart = 2131362671;
			
			public const int dragUp = 2131362672;
			
			public const int drawer_bg = 2131362673;
			
			public const int drawer_layout = 2131362674;
			
			public const int DriveRemovalLifeEditText = 2131361813;
			
			public const int DriveRemovalLifeRetreadEditText = 2131361814;
			
			public const int DriveRetreadTextView = 2131361815;
			
			public const int DriveTextView = 2131361816;
			
			public const int dropdown_menu = 2131362675;
			
			public const int easeIn = 2131362676;
			
			public const int easeInOut = 2131362677;
			
			public const int easeOut = 2131362678;
			
			public const int editText23 = 2131362679;
			
			public const int editTextUserName = 2131362680;
			
			public const int edit_query = 2131362681;
			
			public const int end = 2131362682;
			
			public const int end_padder = 2131362683;
			
			public const int enterAlways = 2131362684;
			
			public const int enterAlwaysCollapsed = 2131362685;
			
			public const int etfleetdetailBsShare = 2131362686;
			
			public const int etfleetdetailRetreadBdgShare = 2131362687;
			
			public const int exitUntilCollapsed = 2131362688;
			
			public const int expanded_menu = 2131362690;
			
			public const int expand_activities_button = 2131362689;
			
			public const int fade = 2131362691;
			
			public const int favourite_image = 2131362692;
			
			public const int favourite_text = 2131362693;
			
			public const int fill = 2131362694;
			
			public const int filled = 2131362697;
			
			public const int fill_horizontal = 2131362695;
			
			public const int fill_vertical = 2131362696;
			
			public const int filter_chip = 2131362698;
			
			public const int financialCondition = 2131362699;
			
			public const int fitToContents = 2131362700;
			
			public const int @fixed = 2131362701;
			
			public const int fleetcontactdetailDepot = 2131362723;
			
			public const int fleetcontactdetailEmail = 2131362724;
			
			public const int fleetcontactdetailFirstName = 2131362725;
			
			public const int fleetcontactdetailLastName = 2131362726;
			
			public const int fleetcontactdetailLevelOfInfluence = 2131362727;
			
			public const int fleetcontactdetailMobilePhone = 2131362728;
			
			public const int fleetcontactdetailOfficePhone = 2131362729;
			
			public const int fleetcontactdetailPosition = 2131362730;
			
			public const int fleetContactscrollView = 2131362702;
			
			public const int fleetdetailAccountManager = 2131362731;
			
			public const int fleetdetailAccountManagerFE = 2131362732;
			
			public const int fleetdetailaccountName = 2131362743;
			
			public const int fleetdetailAssignedCompany = 2131362733;
			
			public const int fleetdetailBsShare = 2131362734;
			
			public const int fleetdetailbusinessType = 2131362744;
			
			public const int fleetdetailCountry = 2131362735;
			
			public const int fleetdetailFinancialCondition = 2131362736;
			
			public const int fleetdetailNewTireDemand = 2131362737;
			
			public const int fleetdetailnoofvehicles = 2131362745;
			
			public const int fleetdetailOperatingSegment = 2131362738;
			
			public const int fleetdetailPlace = 2131362739;
			
			public const int fleetdetailRegion = 2131362740;
			
			public const int fleetdetailRetreadBdgShare = 2131362741;
			
			public const int fleetdetailRetreadDemand = 2131362742;
			
			public const int fleetDetailsPhotoLoading = 2131362703;
			
			public const int fleetDetailsscrollView = 2131362704;
			
			public const int FleetListingSearch_Address = 2131361818;
			
			public const int FleetListingSearch_CityStateZip = 2131361819;
			
			public const int fleetlistingsearch_fleetitem = 2131362747;
			
			public const int fleetListingSearch_fleetLocationType = 2131362706;
			
			public const int FleetListingSearch_FleetName = 2131361820;
			
			public const int fleetListingSearch_ParentCompanyName = 2131362705;
			
			public const int FleetListingSearch_SIP = 2131361821;
			
			public const int FleetListingSearch_Title = 2131361822;
			
			public const int fleetlisting_fleetitem = 2131362746;
			
			public const int FleetListing_FleetName = 2131361823;
			
			public const int fleetpage_fleetlisting = 2131362748;
			
			public const int fleetsearch_close_list = 2131362749;
			
			public const int fleetsearch_listView = 2131362750;
			
			public const int fleetsearch_map = 2131362751;
			
			public const int fleetsearch_show_list = 2131362752;
			
			public const int fleetVehicleDetailsAddTireSizes = 2131362707;
			
			public const int fleetVehicleDetails_configuration = 2131362708;
			
			public const int fleetVehicleDetails_noPermittedTiresLabel = 2131362709;
			
			public const int fleetVehicleDetails_numberOfAxles = 2131362710;
			
			public const int fleetVehicleDetails_numberOfUnits = 2131362711;
			
			public const int fleetVehicleDetails_numberOfWheels = 2131362712;
			
			public const int fleetVehicleDetails_vehicleLayout = 2131362713;
			
			public const int fleetVehicleDetails_vehicleLayoutFrame = 2131362714;
			
			public const int fleetVehicleDetails_vehicleStructure = 2131362715;
			
			public const int fleetvehicle_addtiresizes_container = 2131362753;
			
			public const int fleetvehicle_addtiresizes_header = 2131362754;
			
			public const int fleetvehicle_assignedtiresizes_container = 2131362755;
			
			public const int fleetvehicle_assignedtiresizes_header = 2131362756;
			
			public const int fleetvehicle_axleName = 2131362757;
			
			public const int fleetvehicle_btnaddtiresizes = 2131362758;
			
			public const int fleetvehicle_policystatus = 2131362759;
			
			public const int fleetvehicle_tiregrouppolicy_container = 2131362761;
			
			public const int fleetvehicle_tireName = 2131362760;
			
			public const int fleetvehicle_tiresizes = 2131362762;
			
			public const int fleetVisitdetailAssignedTo = 2131362716;
			
			public const int fleetVisitdetailDueDate = 2131362717;
			
			public const int fleetVisitdetailNotifyTo = 2131362718;
			
			public const int fleetVisitdetailObjective = 2131362719;
			
			public const int fleetVisitdetailOutCome = 2131362720;
			
			public const int fleetVisitdetailStatus = 2131362721;
			
			public const int fleetVisitscrollView = 2131362722;
			
			public const int flip = 2131362763;
			
			public const int forever = 2131362764;
			
			public const int fragment_container_view_tag = 2131362765;
			
			public const int fragment_content = 2131362766;
			
			public const int FreeRollingRemovalLifeEditText = 2131361824;
			
			public const int FreeRollingRemovalLifeRetreadEditText = 2131361825;
			
			public const int FreeRollingRetreadTextView = 2131361826;
			
			public const int FreeRollingTextView = 2131361827;
			
			public const int FUNCTION = 2131361817;
			
			public const int ghost_view = 2131362767;
			
			public const int ghost_view_holder = 2131362768;
			
			public const int gone = 2131362769;
			
			public const int graph = 2131362770;
			
			public const int graph_wrap = 2131362771;
			
			public const int grid = 2131362772;
			
			public const int grouped_select_listitem_checkmark = 2131362774;
			
			public const int grouping = 2131362775;
			
			public const int groups = 2131362776;
			
			public const int group_divider = 2131362773;
			
			public const int guideline = 2131362777;
			
			public const int guidelineVehicleType = 2131362778;
			
			public const int HamburgerMenuVew_NavigationView = 2131361828;
			
			public const int hguideline = 2131362779;
			
			public const int hideable = 2131362780;
			
			public const int home = 2131362781;
			
			public const int homeAsUp = 2131362782;
			
			public const int honorRequest = 2131362783;
			
			public const int hybrid = 2131362784;
			
			public const int icon = 2131362785;
			
			public const int icon_frame = 2131362787;
			
			public const int icon_group = 2131362788;
			
			public const int icon_only = 2131362789;
			
			public const int icon_TirematicsDownloading = 2131362786;
			
			public const int ifRoom = 2131362790;
			
			public const int ignore = 2131362791;
			
			public const int ignoreRequest = 2131362792;
			
			public const int image = 2131362793;
			
			public const int imageView = 2131362794;
			
			public const int imageViewArrow = 2131362795;
			
			public const int imageViewBackground = 2131362796;
			
			public const int imageView_vehicle_layout = 2131362797;
			
			public const int imgTMSignal = 2131362798;
			
			public const int imgVehicleLayout = 2131362799;
			
			public const int imgView = 2131362800;
			
			public const int imgViewPhoto = 2131362801;
			
			public const int info = 2131362804;
			
			public const int InputLineItem_CheckBox_ControlLayout = 2131361829;
			
			public const int InputLineitem_ControlDivider_Divider = 2131361830;
			
			public const int input_line_item_button = 2131362805;
			
			public const int input_line_item_checkbox = 2131362806;
			
			public const int input_line_item_error = 2131362807;
			
			public const int input_line_item_font_awesome_icon = 2131362808;
			
			public const int input_line_item_font_awesome_label_icon = 2131362809;
			
			public const int input_line_item_header_value = 2131362810;
			
			public const int input_line_item_icon = 2131362811;
			
			public const int input_line_item_label = 2131362812;
			
			public const int input_line_item_precedingText = 2131362813;
			
			public const int input_line_item_value = 2131362814;
			
			public const int inspectionReportGridLayout = 2131362815;
			
			public const int InspectionStandard_PressureLineItem = 2131361831;
			
			public const int InspectionStandard_PullPointLineItem = 2131361832;
			
			public const int instalHistryListDivider = 2131362816;
			
			public const int inUseRetreadTextView = 2131362802;
			
			public const int inUseTextView = 2131362803;
			
			public const int invisible = 2131362817;
			
			public const int italic = 2131362818;
			
			public const int item_touch_helper_previous_elevation = 2131362819;
			
			public const int ivNext = 2131362820;
			
			public const int jumpToEnd = 2131362821;
			
			public const int jumpToStart = 2131362822;
			
			public const int labeled = 2131362823;
			
			public const int largeLabel = 2131362824;
			
			public const int lastInspectedPrompt = 2131362825;
			
			public const int layout = 2131362826;
			
			public const int layoutPrompt = 2131362827;
			
			public const int lblAccountManager = 2131362828;
			
			public const int lblAccountManagerFE = 2131362829;
			
			public const int lblAddressandAccountManagement = 2131362830;
			
			public const int lblAssetTracking = 2131362831;
			
			public const int lblAssignedCompany = 2131362832;
			
			public const int lblAssignedTo = 2131362833;
			
			public const int lblBillingTypeDescription = 2131362834;
			
			public const int lblBsShare = 2131362835;
			
			public const int lblBusinessDetails = 2131362836;
			
			public const int lblbusinessType = 2131362869;
			
			public const int lblcontacstHypen1 = 2131362870;
			
			public const int lblcontactsdepotName = 2131362871;
			
			public const int lblcontatcsPosition = 2131362872;
			
			public const int lblContractualBusiness = 2131362837;
			
			public const int lblCountry = 2131362838;
			
			public const int lblDefault = 2131362839;
			
			public const int lbldepotRegion = 2131362873;
			
			public const int lblDueDate = 2131362840;
			
			public const int lblFinancialCondition = 2131362841;
			
			public const int lblLanguages = 2131362842;
			
			public const int lblLastInspectionDateTimeText = 2131362843;
			
			public const int lblMessage = 2131362844;
			
			public const int lblName = 2131362845;
			
			public const int lblNewTireDemand = 2131362846;
			
			public const int lblnewTyresFitmentString = 2131362874;
			
			public const int lblNoOfUnits = 2131362847;
			
			public const int lblnoofVehicles = 2131362875;
			
			public const int lblOperatingSegment = 2131362848;
			
			public const int lblOutcome = 2131362849;
			
			public const int lblPlace = 2131362850;
			
			public const int lblPressure = 2131362851;
			
			public const int lblPrivacyPolicy = 2131362852;
			
			public const int lblPurchasingRoute = 2131362853;
			
			public const int lblReadDirection = 2131362854;
			
			public const int lblRecordName = 2131362855;
			
			public const int lblRegion = 2131362856;
			
			public const int lblRetreadBdgShare = 2131362857;
			
			public const int lblRetreadDemand = 2131362858;
			
			public const int lblretreadsFitmentString = 2131362876;
			
			public const int lblStartingSide = 2131362859;
			
			public const int lblStatus = 2131362860;
			
			public const int lblSyncMessage = 2131362861;
			
			public const int lbltbDays = 2131362877;
			
			public const int lblTermsAndConditions = 2131362862;
			
			public const int lblTitle = 2131362863;
			
			public const int lblTyreDirection = 2131362864;
			
			public const int lblVehicleNumber = 2131362865;
			
			public const int lblvehicleStructureName = 2131362878;
			
			public const int lblvehicleType = 2131362879;
			
			public const int lblvehicletypeChasisName = 2131362880;
			
			public const int lblVehicleTypeName = 2131362866;
			
			public const int lblvehicletypeWheelCountName = 2131362881;
			
			public const int lblYearlyDemand = 2131362867;
			
			public const int lbl_footer = 2131362868;
			
			public const int left = 2131362882;
			
			public const int LegalDocumentPageView_WebView = 2131361833;
			
			public const int light = 2131362883;
			
			public const int line1 = 2131362884;
			
			public const int line3 = 2131362885;
			
			public const int linear = 2131362886;
			
			public const int linearLayout1 = 2131362887;
			
			public const int linearLayout2 = 2131362888;
			
			public const int linearLayout3 = 2131362889;
			
			public const int listMode = 2131362890;
			
			public const int list_item = 2131362891;
			
			public const int load_more_vehicles_maintext = 2131362892;
			
			public const int locationListDivider = 2131362893;
			
			public const int locationListItemAccountNumber = 2131362894;
			
			public const int locationListItemBottomLayout = 2131362895;
			
			public const int locationListItemStreetAddress = 2131362896;
			
			public const int locationListSearchContainer = 2131362897;
			
			public const int locationsListItemCityState = 2131362901;
			
			public const int locationsListItemRegionCountry = 2131362902;
			
			public const int locationsListText = 2131362903;
			
			public const int locationsListTitle = 2131362904;
			
			public const int locationsListView = 2131362905;
			
			public const int locationsNoLocationsfound = 2131362906;
			
			public const int location_city_state_zip_sap_layout = 2131362898;
			
			public const int location_favourite_image = 2131362899;
			
			public const int location_favourite_text = 2131362900;
			
			public const int loginbox = 2131362907;
			
			public const int loginpage_compliance = 2131362908;
			
			public const int loginpage_copyright = 2131362909;
			
			public const int maintenenancePolicyListView = 2131362911;
			
			public const int main_content = 2131362910;
			
			public const int makerName = 2131362912;
			
			public const int manage_fleet_cancel_button = 2131362913;
			
			public const int manage_fleet_favourite_layout = 2131362914;
			
			public const int manage_fleet_name = 2131362915;
			
			public const int manage_fleet_view = 2131362916;
			
			public const int manage_location_address = 2131362917;
			
			public const int manage_location_cancel_button = 2131362918;
			
			public const int manage_location_city_state_zip = 2131362919;
			
			public const int manage_location_copy_address = 2131362920;
			
			public const int manage_location_distance = 2131362921;
			
			public const int manage_location_favourite_layout = 2131362922;
			
			public const int manage_location_fleet_name = 2131362923;
			
			public const int manage_location_name = 2131362924;
			
			public const int manage_location_open_in_maps = 2131362925;
			
			public const int manage_location_sap_number = 2131362926;
			
			public const int manage_location_view = 2131362927;
			
			public const int masked = 2131362928;
			
			public const int media_actions = 2131362929;
			
			public const int menuContainer = 2131362930;
			
			public const int menu_next = 2131362931;
			
			public const int menu_search = 2131362932;
			
			public const int message = 2131362933;
			
			public const int META = 2131361834;
			
			public const int middle = 2131362934;
			
			public const int mini = 2131362936;
			
			public const int minRTDLayout = 2131362935;
			
			public const int mismatchErrorLayout = 2131362937;
			
			public const int mismatchLayout = 2131362938;
			
			public const int month_grid = 2131362939;
			
			public const int month_navigation_bar = 2131362940;
			
			public const int month_navigation_fragment_toggle = 2131362941;
			
			public const int month_navigation_next = 2131362942;
			
			public const int month_navigation_previous = 2131362943;
			
			public const int month_title = 2131362944;
			
			public const int motion_base = 2131362945;
			
			public const int mtrl_calendar_days_of_week = 2131362947;
			
			public const int mtrl_calendar_day_selector_frame = 2131362946;
			
			public const int mtrl_calendar_frame = 2131362948;
			
			public const int mtrl_calendar_main_pane = 2131362949;
			
			public const int mtrl_calendar_months = 2131362950;
			
			public const int mtrl_calendar_selection_frame = 2131362951;
			
			public const int mtrl_calendar_text_input_frame = 2131362952;
			
			public const int mtrl_calendar_year_selector_frame = 2131362953;
			
			public const int mtrl_card_checked_layer_id = 2131362954;
			
			public const int mtrl_child_content_container = 2131362955;
			
			public const int mtrl_internal_children_alpha_tag = 2131362956;
			
			public const int mtrl_picker_fullscreen = 2131362957;
			
			public const int mtrl_picker_header = 2131362958;
			
			public const int mtrl_picker_header_selection_text = 2131362959;
			
			public const int mtrl_picker_header_title_and_selection = 2131362960;
			
			public const int mtrl_picker_header_toggle = 2131362961;
			
			public const int mtrl_picker_text_input_date = 2131362962;
			
			public const int mtrl_picker_text_input_range_end = 2131362963;
			
			public const int mtrl_picker_text_input_range_start = 2131362964;
			
			public const int mtrl_picker_title_text = 2131362965;
			
			public const int multiply = 2131362966;
			
			public const int MvvmCrossTagId = 2131361835;
			
			public const int MvxBindingTagUnique = 2131361836;
			
			public const int mvxExpandableListView1 = 2131362967;
			
			public const int Name = 2131361838;
			
			public const int name_advanced_search = 2131362968;
			
			public const int navheader_location = 2131362982;
			
			public const int navheader_userimage = 2131362983;
			
			public const int navheader_username = 2131362984;
			
			public const int navigation_header_container = 2131362985;
			
			public const int navigation_insta = 2131362986;
			
			public const int navigation_oosta = 2131362987;
			
			public const int navigation_profile = 2131362988;
			
			public const int navigation_tracker = 2131362989;
			
			public const int navigation_yardcheck = 2131362990;
			
			public const int nav_discussion = 2131362969;
			
			public const int nav_footer = 2131362970;
			
			public const int nav_helpfeedback = 2131362971;
			
			public const int nav_home = 2131362972;
			
			public const int nav_items = 2131362973;
			
			public const int nav_panel = 2131362974;
			
			public const int nav_recyclerview = 2131362975;
			
			public const int nav_refresh = 2131362976;
			
			public const int nav_selectfleet = 2131362977;
			
			public const int nav_settings = 2131362978;
			
			public const int nav_support = 2131362979;
			
			public const int nav_upload = 2131362980;
			
			public const int nav_viewpager = 2131362981;
			
			public const int never = 2131362991;
			
			public const int newTireDemand = 2131362992;
			
			public const int newTyresBrandName = 2131362994;
			
			public const int newTyreSize = 2131362993;
			
			public const int newTyresListView = 2131362995;
			
			public const int newTyresPatternName = 2131362996;
			
			public const int newTyresRelativeLayout = 2131362997;
			
			public const int newTyresYearlyPurchase = 2131362998;
			
			public const int next = 2131362999;
			
			public const int none = 2131363001;
			
			public const int noofVehicles = 2131363002;
			
			public const int normal = 2131363003;
			
			public const int noScroll = 2131363000;
			
			public const int notification_background = 2131363005;
			
			public const int notification_main_column = 2131363006;
			
			public const int notification_main_column_container = 2131363007;
			
			public const int notSeenForMoreView = 2131363004;
			
			public const int NO_DEBUG = 2131361837;
			
			public const int numbers = 2131363009;
			
			public const int numberText = 2131363008;
			
			public const int numeric = 2131363010;
			
			public const int off = 2131363011;
			
			public const int on = 2131363012;
			
			public const int operatingSegment = 2131363013;
			
			public const int outline = 2131363014;
			
			public const int packed = 2131363015;
			
			public const int parallax = 2131363016;
			
			public const int parent = 2131363017;
			
			public const int parentPanel = 2131363018;
			
			public const int parentRelative = 2131363019;
			
			public const int parent_matrix = 2131363020;
			
			public const int password = 2131363021;
			
			public const int password_toggle = 2131363022;
			
			public const int path = 2131363023;
			
			public const int pathRelative = 2131363024;
			
			public const int peekHeight = 2131363025;
			
			public const int percent = 2131363026;
			
			public const int PerformanceTracking_Casing = 2131361839;
			
			public const int PerformanceTracking_CurrentEngineHours = 2131361840;
			
			public const int PerformanceTracking_CurrentOdometerDate = 2131361841;
			
			public const int PerformanceTracking_CurrentTireDetails = 2131361842;
			
			public const int PerformanceTracking_CurrentTreadDepth = 2131361843;
			
			public const int PerformanceTracking_CurrentVehicleMileage = 2131361844;
			
			public const int PerformanceTracking_MountDetails = 2131361845;
			
			public const int PerformanceTracking_MountOdometerDate = 2131361846;
			
			public const int PerformanceTracking_MountOdometerHours = 2131361847;
			
			public const int PerformanceTracking_MountOdometerMileage = 2131361848;
			
			public const int PerformanceTracking_OTD = 2131361849;
			
			public const int PerformanceTracking_Retread = 2131361850;
			
			public const int PerformanceTracking_TireBrand = 2131361851;
			
			public const int PerformanceTracking_TireCost = 2131361852;
			
			public const int PerformanceTracking_TireDetails = 2131361853;
			
			public const int PerformanceTracking_TirePattern = 2131361854;
			
			public const int PerformanceTracking_TireSize = 2131361855;
			
			public const int photoView = 2131363027;
			
			public const int pin = 2131363028;
			
			public const int Place = 2131361856;
			
			public const int policydetail_namelabel = 2131363033;
			
			public const int policydetail_namevalue = 2131363034;
			
			public const int policyListItem_permittedSizes = 2131363029;
			
			public const int policyListItem_policyName = 2131363030;
			
			public const int policyListItem_vehicleimage = 2131363032;
			
			public const int policyListItem_vehicleStructure = 2131363031;
			
			public const int position = 2131363035;
			
			public const int postLayout = 2131363036;
			
			public const int pressureColorView = 2131363037;
			
			public const int pressureLayout = 2131363038;
			
			public const int PressureMismatchLayout = 2131361857;
			
			public const int progress_circular = 2131363039;
			
			public const int progress_horizontal = 2131363040;
			
			public const int purchasingRoute = 2131363041;
			
			public const int radio = 2131363042;
			
			public const int radioAllFleets = 2131363043;
			
			public const int radioAllFleetsAdv = 2131363044;
			
			public const int radioButton = 2131363045;
			
			public const int radioGroup1 = 2131363046;
			
			public const int radioGroupType = 2131363047;
			
			public const int radioLocalFleetsAdv = 2131363048;
			
			public const int radioMyFleets = 2131363049;
			
			public const int radioNationalFleetsAdv = 2131363050;
			
			public const int ratio = 2131363051;
			
			public const int rectangles = 2131363052;
			
			public const int recycler_view = 2131363053;
			
			public const int Region = 2131361858;
			
			public const int RegisterDepot_DepotName = 2131361859;
			
			public const int RegisterDepot_DepotName_InputLayout = 2131361860;
			
			public const int registerRetreadBackButton = 2131363054;
			
			public const int registerRetreadbottomLayout = 2131363074;
			
			public const int registerRetreadBrand = 2131363055;
			
			public const int registerRetreadBrandSearch = 2131363056;
			
			public const int registerRetreadContentPage = 2131363057;
			
			public const int registerRetreadFirstPage = 2131363058;
			
			public const int registerRetreadNextButton = 2131363059;
			
			public const int registerRetreadPattern = 2131363060;
			
			public const int registerRetreadPatternSearch = 2131363061;
			
			public const int registerRetreadPrice = 2131363062;
			
			public const int registerRetreadRequestNewEntry = 2131363063;
			
			public const int registerRetreadRequestNotFinding = 2131363064;
			
			public const int registerRetreadSaveButton = 2131363065;
			
			public const int registerRetreadScrollView = 2131363066;
			
			public const int registerRetreadSecondPage = 2131363067;
			
			public const int registerRetreadSize = 2131363068;
			
			public const int registerRetreadSizeSearch = 2131363069;
			
			public const int registerRetreadSwitchDrive = 2131363070;
			
			public const int registerRetreadSwitchFreeRolling = 2131363071;
			
			public const int registerRetreadSwitchSteer = 2131363072;
			
			public const int registerRetreadYearlyPurchase = 2131363073;
			
			public const int registerTireBackButton = 2131363075;
			
			public const int registerTireBrand = 2131363076;
			
			public const int registerTireBrandSearch = 2131363077;
			
			public const int registerTireCasingValue = 2131363078;
			
			public const int registerTireNextButton = 2131363079;
			
			public const int registerTireOrigin = 2131363080;
			
			public const int registerTireOriginSearch = 2131363081;
			
			public const int registerTirePattern = 2131363082;
			
			public const int registerTirePatternSearch = 2131363083;
			
			public const int registerTirePrice = 2131363084;
			
			public const int registerTireRequestNewEntry = 2131363085;
			
			public const int registerTireRequestNotFinding = 2131363086;
			
			public const int registerTireSaveButton = 2131363087;
			
			public const int registerTiresContentPage = 2131363095;
			
			public const int registerTiresFirstPage = 2131363096;
			
			public const int registerTireSize = 2131363088;
			
			public const int registerTireSizeSearch = 2131363089;
			
			public const int registerTiresSecondPage = 2131363097;
			
			public const int registerTireSwitchDrive = 2131363090;
			
			public const int registerTireSwitchFreeRolling = 2131363091;
			
			public const int registerTireSwitchSteer = 2131363092;
			
			public const int registerTireSwitchTrailer = 2131363093;
			
			public const int registerTireYearlyPurchase = 2131363094;
			
			public const int register_vehicle_maintext = 2131363098;
			
			public const int relativeLayout1 = 2131363099;
			
			public const int RemovalLifeRetreadTextView = 2131361861;
			
			public const int RemovalLifeTextView = 2131361862;
			
			public const int remove_sensor_button = 2131363100;
			
			public const int remove_sensor_layout = 2131363101;
			
			public const int reportTypeListView = 2131363102;
			
			public const int reportTypeSectionHeader = 2131363103;
			
			public const int RequestNewTirePage_Brand = 2131361863;
			
			public const int RequestNewTirePage_Brand_Label = 2131361864;
			
			public const int RequestNewTirePage_Comment = 2131361865;
			
			public const int RequestNewTirePage_Comment_Label = 2131361866;
			
			public const int RequestNewTirePage_Compound = 2131361867;
			
			public const int RequestNewTirePage_Compound_Label = 2131361868;
			
			public const int RequestNewTirePage_LoadIndexDual = 2131361869;
			
			public const int RequestNewTirePage_LoadIndexDual_Label = 2131361870;
			
			public const int RequestNewTirePage_LoadIndexSingle = 2131361871;
			
			public const int RequestNewTirePage_LoadIndexSingle_Label = 2131361872;
			
			public const int RequestNewTirePage_OTD = 2131361873;
			
			public const int RequestNewTirePage_OTD_Label = 2131361874;
			
			public const int RequestNewTirePage_Pattern = 2131361875;
			
			public const int RequestNewTirePage_Pattern_Label = 2131361876;
			
			public const int RequestNewTirePage_PlyRating = 2131361877;
			
			public const int RequestNewTirePage_PlyRating_Label = 2131361878;
			
			public const int RequestNewTirePage_ProductCategory = 2131361879;
			
			public const int RequestNewTirePage_ProductCategory_Label = 2131361880;
			
			public const int RequestNewTirePage_Size = 2131361881;
			
			public const int RequestNewTirePage_Size_Label = 2131361882;
			
			public const int RequestNewTirePage_SpeedRating = 2131361883;
			
			public const int RequestNewTirePage_SpeedRating_Label = 2131361884;
			
			public const int RequestNewTirePage_StarRating = 2131361885;
			
			public const int RequestNewTirePage_StarRating_Label = 2131361886;
			
			public const int RequestNewTirePage_TraCode = 2131361887;
			
			public const int RequestNewTirePage_TraCode_Label = 2131361888;
			
			public const int RequestRetreadPage_Brand = 2131361889;
			
			public const int RequestRetreadPage_Brand_Label = 2131361890;
			
			public const int RequestRetreadPage_Comment = 2131361891;
			
			public const int RequestRetreadPage_Comment_Label = 2131361892;
			
			public const int RequestRetreadPage_LoadIndexDual = 2131361893;
			
			public const int RequestRetreadPage_LoadIndexDual_Label = 2131361894;
			
			public const int RequestRetreadPage_LoadIndexSingle = 2131361895;
			
			public const int RequestRetreadPage_LoadIndexSingle_Label = 2131361896;
			
			public const int RequestRetreadPage_OTD = 2131361897;
			
			public const int RequestRetreadPage_OTD_Label = 2131361898;
			
			public const int RequestRetreadPage_Pattern = 2131361899;
			
			public const int RequestRetreadPage_Pattern_Label = 2131361900;
			
			public const int RequestRetreadPage_ProductCategory = 2131361901;
			
			public const int RequestRetreadPage_ProductCategory_Label = 2131361902;
			
			public const int RequestRetreadPage_Size = 2131361903;
			
			public const int RequestRetreadPage_Size_Label = 2131361904;
			
			public const int RequestRetreadPage_SpeedRating = 2131361905;
			
			public const int RequestRetreadPage_SpeedRating_Label = 2131361906;
			
			public const int ResetPasswordView_ChangeYourPasswordTextView = 2131361907;
			
			public const int ResetPasswordView_ConfirmNewPasswordEditText = 2131361908;
			
			public const int ResetPasswordView_CopyRightTextView = 2131361909;
			
			public const int ResetPasswordView_NewPasswordEditText = 2131361910;
			
			public const int ResetPasswordView_PasswordCharacteristicsTextView = 2131361911;
			
			public const int ResetPasswordView_ResetPasswordButton = 2131361912;
			
			public const int ResetPasswordView_ResetPasswordButtonContainer = 2131361913;
			
			public const int ResetPasswordView_ResetPasswordContainer = 2131361914;
			
			public const int resultText = 2131363104;
			
			public const int retreadBdgShare = 2131363105;
			
			public const int retreadDemand = 2131363106;
			
			public const int retreadHistoryListDivider = 2131363107;
			
			public const int retreadsBrandName = 2131363108;
			
			public const int RetreadsListView = 2131361915;
			
			public const int retreadsPatternName = 2131363109;
			
			public const int retreadsRelativeLayout = 2131363110;
			
			public const int retreadsSize = 2131363111;
			
			public const int reverseSawtooth = 2131363112;
			
			public const int right = 2131363113;
			
			public const int right_icon = 2131363114;
			
			public const int right_side = 2131363115;
			
			public const int rounded = 2131363116;
			
			public const int RowLayout = 2131361916;
			
			public const int satellite = 2131363117;
			
			public const int save_non_transition_alpha = 2131363118;
			
			public const int save_overlay_view = 2131363119;
			
			public const int sawtooth = 2131363120;
			
			public const int scale = 2131363121;
			
			public const int scrappedInspectionContainer = 2131363122;
			
			public const int scrappedInspectionDetailsAllowUnreadableId = 2131363123;
			
			public const int scrappedInspectionDetailsBarcode = 2131363124;
			
			public const int scrappedInspectionDetailsCameraButton = 2131363125;
			
			public const int scrappedInspectionDetailsCasing = 2131363126;
			
			public const int scrappedInspectionDetailsCasingSection = 2131363127;
			
			public const int scrappedInspectionDetailsComment = 2131363128;
			
			public const int scrappedInspectionDetailsDemountDate = 2131363129;
			
			public const int scrappedInspectionDetailsDotAge = 2131363130;
			
			public const int scrappedInspectionDetailsFirstMountDate = 2131363131;
			
			public const int scrappedInspectionDetailsFirstVehicleNumber = 2131363132;
			
			public const int scrappedInspectionDetailsFirstVehiclePosition = 2131363133;
			
			public const int scrappedInspectionDetailsInspectionDataSection = 2131363134;
			
			public const int scrappedInspectionDetailsIsRetreadOn = 2131363135;
			
			public const int scrappedInspectionDetailsLastVehicleNumber = 2131363136;
			
			public const int scrappedInspectionDetailsLastVehiclePosition = 2131363137;
			
			public const int scrappedInspectionDetailsLife = 2131363138;
			
			public const int scrappedInspectionDetailsMainRemovalReason = 2131363139;
			
			public const int scrappedInspectionDetailsOriginalMainRemovalReason = 2131363140;
			
			public const int scrappedInspectionDetailsOriginalOtherCondition = 2131363141;
			
			public const int scrappedInspectionDetailsOtherCondition = 2131363142;
			
			public const int scrappedInspectionDetailsOtherDetailsSection = 2131363143;
			
			public const int scrappedInspectionDetailsRegrooved = 2131363149;
			
			public const int scrappedInspectionDetailsRemovalLifeByDistance = 2131363150;
			
			public const int scrappedInspectionDetailsRemovalLifeByHours = 2131363151;
			
			public const int scrappedInspectionDetailsRetreadable = 2131363154;
			
			public const int scrappedInspectionDetailsRetreadContainer = 2131363152;
			
			public const int scrappedInspectionDetailsRetreadProductName = 2131363153;
			
			public const int scrappedInspectionDetailsRFID = 2131363144;
			
			public const int scrappedInspectionDetailsRTD1 = 2131363145;
			
			public const int scrappedInspectionDetailsRTD2 = 2131363146;
			
			public const int scrappedInspectionDetailsRTD3 = 2131363147;
			
			public const int scrappedInspectionDetailsRTD4 = 2131363148;
			
			public const int scrappedInspectionDetailsScrollView = 2131363155;
			
			public const int scrappedInspectionDetailsSerialNumber = 2131363156;
			
			public const int scrappedInspectionDetailsTireNumber = 2131363157;
			
			public const int scrappedInspectionDetailsToolbar = 2131363158;
			
			public const int scrappedInspectionDetailsTreadDepth = 2131363159;
			
			public const int scrappedInspectionListItem_CameraIcon = 2131363160;
			
			public const int scrappedInspectionListItem_Casing = 2131363161;
			
			public const int scrappedInspectionListItem_MainRemovalReason = 2131363162;
			
			public const int scrappedInspectionListItem_Serial = 2131363163;
			
			public const int scrappedInspectionListItem_TextContainer = 2131363164;
			
			public const int scrappedInspectionListItem_TireId = 2131363165;
			
			public const int scrappedInspectionPage_divider = 2131363166;
			
			public const int scrappedInspectionPage_imageViewArrow = 2131363167;
			
			public const int scrappedInspectionPage_listView = 2131363168;
			
			public const int scrappedInspectionPage_startInspection = 2131363169;
			
			public const int scrappedInspectionPage_startInspectionContainer = 2131363170;
			
			public const int scrappedInspectionPage_toolbar = 2131363171;
			
			public const int ScrappedInspectionPhotoReportItem_Condition = 2131361922;
			
			public const int ScrappedInspectionPhotoReportItem_ImageView = 2131361923;
			
			public const int ScrappedInspectionPhotoReportPage_ViewPager = 2131361924;
			
			public const int scrappedInspectionPhoto_associatedConditions = 2131363172;
			
			public const int scrappedInspectionPhoto_btnFromCamera = 2131363173;
			
			public const int scrappedInspectionPhoto_btnFromDevice = 2131363174;
			
			public const int scrappedInspectionPhoto_btnHighResolution = 2131363175;
			
			public const int scrappedInspectionPhoto_btnNormalResolution = 2131363176;
			
			public const int scrappedInspectionPhoto_btnRemovePhoto = 2131363177;
			
			public const int scrappedInspectionPhoto_btnUseInReportNo = 2131363178;
			
			public const int scrappedInspectionPhoto_btnUseInReportYes = 2131363179;
			
			public const int scrappedInspectionPhoto_imagePreview = 2131363180;
			
			public const int scrappedInspectionPhoto_toolbar = 2131363181;
			
			public const int screen = 2131363182;
			
			public const int scroll = 2131363183;
			
			public const int scrollable = 2131363187;
			
			public const int scrollIndicatorDown = 2131363184;
			
			public const int scrollIndicatorUp = 2131363185;
			
			public const int scrollView = 2131363186;
			
			public const int searchlistrow = 2131363198;
			
			public const int searchlistview = 2131363199;
			
			public const int searchtoolbar = 2131363200;
			
			public const int search_badge = 2131363188;
			
			public const int search_bar = 2131363189;
			
			public const int search_button = 2131363190;
			
			public const int search_close_btn = 2131363191;
			
			public const int search_edit_frame = 2131363192;
			
			public const int search_go_btn = 2131363193;
			
			public const int search_mag_icon = 2131363194;
			
			public const int search_plate = 2131363195;
			
			public const int search_src_text = 2131363196;
			
			public const int search_voice_btn = 2131363197;
			
			public const int seekbar = 2131363201;
			
			public const int seekbar_value = 2131363202;
			
			public const int selected = 2131363204;
			
			public const int selection_progressbar = 2131363205;
			
			public const int select_dialog_listview = 2131363203;
			
			public const int sensorid_header = 2131363207;
			
			public const int sensor_selection_listview = 2131363206;
			
			public const int serviceHistoryListDivider = 2131363208;
			
			public const int settingPageVersionNumber = 2131363209;
			
			public const int settingsGeneralscrollView = 2131363210;
			
			public const int settingsProbescrollView = 2131363211;
			
			public const int SHIFT = 2131361917;
			
			public const int shortcut = 2131363212;
			
			public const int showCustom = 2131363213;
			
			public const int showHome = 2131363214;
			
			public const int showTitle = 2131363215;
			
			public const int show_advanced_search_button = 2131363216;
			
			public const int SHOW_ALL = 2131361918;
			
			public const int SHOW_PATH = 2131361919;
			
			public const int SHOW_PROGRESS = 2131361920;
			
			public const int sidemenulayout = 2131363217;
			
			public const int sin = 2131363218;
			
			public const int skipCollapsed = 2131363219;
			
			public const int slide = 2131363220;
			
			public const int smallLabel = 2131363221;
			
			public const int snackbar_action = 2131363222;
			
			public const int snackbar_text = 2131363223;
			
			public const int snap = 2131363224;
			
			public const int snapMargins = 2131363225;
			
			public const int spacer = 2131363226;
			
			public const int spinner = 2131363227;
			
			public const int spline = 2131363228;
			
			public const int split_action_bar = 2131363229;
			
			public const int spread = 2131363230;
			
			public const int spread_inside = 2131363231;
			
			public const int square = 2131363232;
			
			public const int src_atop = 2131363233;
			
			public const int src_in = 2131363234;
			
			public const int src_over = 2131363235;
			
			public const int standard = 2131363236;
			
			public const int start = 2131363237;
			
			public const int startHorizontal = 2131363238;
			
			public const int startVertical = 2131363239;
			
			public const int state_advanced_search = 2131363240;
			
			public const int staticLayout = 2131363241;
			
			public const int staticPostLayout = 2131363242;
			
			public const int status_bar_latest_event_content = 2131363243;
			
			public const int SteerRemovalLifeEditText = 2131361925;
			
			public const int SteerRemovalLifeRetreadEditText = 2131361926;
			
			public const int SteerRetreadTextView = 2131361927;
			
			public const int SteerTextView = 2131361928;
			
			public const int stop = 2131363244;
			
			public const int stretch = 2131363245;
			
			public const int submenuarrow = 2131363246;
			
			public const int submit_area = 2131363247;
			
			public const int suggestedServiceLayout = 2131363248;
			
			public const int switchTheme = 2131363249;
			
			public const int switchUseQRCode = 2131363250;
			
			public const int switchWidget = 2131363251;
			
			public const int switch_IsContractualBusiness = 2131363252;
			
			public const int SYM = 2131361921;
			
			public const int SyncErrorListView = 2131361929;
			
			public const int syncPageProgressBar = 2131363253;
			
			public const int tab1 = 2131363254;
			
			public const int tab2 = 2131363255;
			
			public const int tab3 = 2131363256;
			
			public const int tab4 = 2131363257;
			
			public const int tabHost = 2131363258;
			
			public const int tabLabel = 2131363259;
			
			public const int tabMode = 2131363260;
			
			public const int tabs = 2131363261;
			
			public const int tag_accessibility_actions = 2131363262;
			
			public const int tag_accessibility_clickable_spans = 2131363263;
			
			public const int tag_accessibility_heading = 2131363264;
			
			public const int tag_accessibility_pane_title = 2131363265;
			
			public const int tag_screen_reader_focusable = 2131363266;
			
			public const int tag_transition_group = 2131363267;
			
			public const int tag_unhandled_key_event_manager = 2131363268;
			
			public const int tag_unhandled_key_listeners = 2131363269;
			
			public const int tbtExtraInformationLayout = 2131363270;
			
			public const int terrain = 2131363271;
			
			public const int test_checkbox_android_button_tint = 2131363272;
			
			public const int test_checkbox_app_button_tint = 2131363273;
			
			public const int text = 2131363274;
			
			public const int text2 = 2131363275;
			
			public const int textEnd = 2131363276;
			
			public const int textinput_counter = 2131363288;
			
			public const int textinput_error = 2131363289;
			
			public const int textinput_helper_text = 2131363290;
			
			public const int textrow = 2131363291;
			
			public const int textSpacerNoButtons = 2131363277;
			
			public const int textSpacerNoTitle = 2131363278;
			
			public const int textStart = 2131363279;
			
			public const int textView = 2131363280;
			
			public const int textView1 = 2131363281;
			
			public const int textView2 = 2131363282;
			
			public const int textView_inspection_date = 2131363283;
			
			public const int textView_vehicle_number = 2131363284;
			
			public const int textView_vehicle_type = 2131363285;
			
			public const int text_input_end_icon = 2131363286;
			
			public const int text_input_start_icon = 2131363287;
			
			public const int themeValue = 2131363292;
			
			public const int time = 2131363293;
			
			public const int TireItemLayout = 2131361943;
			
			public const int tirematics_selection_searchLayout = 2131363294;
			
			public const int tirematics_selection_searchText = 2131363295;
			
			public const int tirematics_sensor_selection_toolbar = 2131363296;
			
			public const int TirePerformancePage_BrandControl = 2131361944;
			
			public const int TirePerformancePage_CasingControl = 2131361945;
			
			public const int TirePerformancePage_CurrentRTD = 2131361946;
			
			public const int TirePerformancePage_CurrentVehicleHours = 2131361947;
			
			public const int TirePerformancePage_CurrentVehicleMileage = 2131361948;
			
			public const int TirePerformancePage_HistoryHeader = 2131361949;
			
			public const int TirePerformancePage_HistoryItemLayout = 2131361950;
			
			public const int TirePerformancePage_HistoryList = 2131361951;
			
			public const int TirePerformancePage_HistoryListItem_Date = 2131361952;
			
			public const int TirePerformancePage_HistoryListItem_EngineHours = 2131361953;
			
			public const int TirePerformancePage_HistoryListItem_EngineHoursLayout = 2131361954;
			
			public const int TirePerformancePage_HistoryListItem_OdometerReader = 2131361955;
			
			public const int TirePerformancePage_HistoryListItem_RTD = 2131361956;
			
			public const int TirePerformancePage_MountDateControl = 2131361957;
			
			public const int TirePerformancePage_MountDetailsHeader = 2131361958;
			
			public const int TirePerformancePage_MountOdometerControl = 2131361959;
			
			public const int TirePerformancePage_MountOdometerHoursControl = 2131361960;
			
			public const int TirePerformancePage_MountRTDControl = 2131361961;
			
			public const int TirePerformancePage_PatternControl = 2131361962;
			
			public const int TirePerformancePage_RetreadControl = 2131361963;
			
			public const int TirePerformancePage_StopTrackingControl = 2131361964;
			
			public const int TirePerformancePage_TireDetailsHeader = 2131361965;
			
			public const int TirePerformancePage_TireSizeControl = 2131361966;
			
			public const int TirePerformancePage_UpdatePerformanceDetailsHeader = 2131361967;
			
			public const int TirePerformance_engineHoursLayout = 2131361968;
			
			public const int title = 2131363297;
			
			public const int titleDividerNoCustom = 2131363298;
			
			public const int title_template = 2131363299;
			
			public const int TMSensorVehiclePositionMappingPageView_SensorListTitle = 2131361932;
			
			public const int TMSensorVehiclePositionMappingPageView_SensorPositionListView = 2131361933;
			
			public const int TMSensorVehiclePositionMappingPageView_ShowVehicleLayout = 2131361934;
			
			public const int TMSensorVehiclePositionMappingPageView_TireInformationHeader = 2131361935;
			
			public const int TMSensorVehiclePositionMappingPageView_TireInformationHeaderTopLine = 2131361936;
			
			public const int TMSensorVehiclePositionMappingPageView_TirematicsVehicleLayoutContainer = 2131361937;
			
			public const int TMSensorVehiclePositionMappingPageView_Toolbar = 2131361938;
			
			public const int TMSensorVehiclePositionMappingPageView_VehicleLayoutHeader = 2131361939;
			
			public const int TMSensorVehiclePositionMappingPageView_VehicleLayoutLabel = 2131361940;
			
			public const int TMSListRow = 2131361930;
			
			public const int TMSVehiclePositionMappingListRow = 2131361931;
			
			public const int tm_search_list_header = 2131363300;
			
			public const int toggle = 2131363301;
			
			public const int toggleBluetooth = 2131363302;
			
			public const int toggleIsRetreadOn = 2131363303;
			
			public const int toggleSigfoxSensor = 2131363304;
			
			public const int toggleSteSensor = 2131363305;
			
			public const int toggleUsb = 2131363306;
			
			public const int toggle_vehicleregistration_motorunit = 2131363307;
			
			public const int toggle_vehicleregistration_trailer = 2131363308;
			
			public const int toggle_yardcheck_MissingValueCap = 2131363309;
			
			public const int toggle_yardcheck_MissingValueCapReplace = 2131363310;
			
			public const int toolbar = 2131363311;
			
			public const int toolbarDepot = 2131363312;
			
			public const int toolbarnotheme_appBar = 2131363321;
			
			public const int toolbarnotheme_title = 2131363322;
			
			public const int toolbarnotheme_toolbar = 2131363323;
			
			public const int toolbarRegNewTire = 2131363313;
			
			public const int toolbarRegRetread = 2131363314;
			
			public const int toolbarSettingPage = 2131363315;
			
			public const int toolbarsubtitle = 2131363324;
			
			public const int toolbarSyncPage = 2131363316;
			
			public const int toolbarVehicleDetailsPage = 2131363317;
			
			public const int toolbar_subtitle = 2131363318;
			
			public const int toolbar_subtitle2 = 2131363319;
			
			public const int toolbar_title = 2131363320;
			
			public const int top = 2131363325;
			
			public const int topPanel = 2131363326;
			
			public const int TOP_END = 2131361941;
			
			public const int TOP_START = 2131361942;
			
			public const int touch_outside = 2131363327;
			
			public const int TrackedTireSelectionListItem_AdditionalInfo = 2131361969;
			
			public const int TrackerContainer = 2131361970;
			
			public const int TrackerConvertToKnownTireMenu_Save = 2131361971;
			
			public const int TrackerConvertToKnownTire_Casing = 2131361972;
			
			public const int TrackerConvertToKnownTire_CurrentId = 2131361973;
			
			public const int TrackerConvertToKnownTire_DotAge = 2131361974;
			
			public const int TrackerConvertToKnownTire_Retread = 2131361975;
			
			public const int TrackerConvertToKnownTire_RetreadDot = 2131361976;
			
			public const int TrackerConvertToKnownTire_RetreadProduct = 2131361977;
			
			public const int TrackerConvertToKnownTire_RetreadTimes = 2131361978;
			
			public const int TrackerConvertToKnownTire_UniqueId = 2131361979;
			
			public const int TrackerHomePageButton_Icon = 2131361980;
			
			public const int TrackerHomePageButton_Text = 2131361981;
			
			public const int TrackerHomePageView_Inspect = 2131361982;
			
			public const int TrackerHomePageView_Register_Tires = 2131361983;
			
			public const int TrackerHomePageView_Tire_Inventory = 2131361984;
			
			public const int TrackerInspectionPageView_BottomNavigation = 2131361985;
			
			public const int TrackerInspectionPageView_BottomNavigation_Current = 2131361986;
			
			public const int TrackerInspectionPageView_BottomNavigation_Next = 2131361987;
			
			public const int TrackerInspectionPageView_BottomNavigation_Previous = 2131361988;
			
			public const int TrackerInspectionPageView_Camera = 2131361989;
			
			public const int TrackerInspectionPageView_Condition = 2131361990;
			
			public const int TrackerInspectionPageView_Container = 2131361991;
			
			public const int TrackerInspectionPageView_DemountButton = 2131361992;
			
			public const int TrackerInspectionPageView_DemountButton_Divider = 2131361993;
			
			public const int TrackerInspectionPageView_DemountControls = 2131361994;
			
			public const int TrackerInspectionPageView_DepthMismatch = 2131361995;
			
			public const int TrackerInspectionPageView_DepthOne = 2131361996;
			
			public const int TrackerInspectionPageView_DepthOneLast = 2131361997;
			
			public const int TrackerInspectionPageView_DepthTwo = 2131361998;
			
			public const int TrackerInspectionPageView_DepthTwoLast = 2131361999;
			
			public const int TrackerInspectionPageView_InaccessibleValve = 2131362000;
			
			public const int TrackerInspectionPageView_inspectionStandards = 2131362020;
			
			public const int TrackerInspectionPageView_MissingValueCap = 2131362001;
			
			public const int TrackerInspectionPageView_MissingValueCapReplace = 2131362002;
			
			public const int TrackerInspectionPageView_NotesContent = 2131362003;
			
			public const int TrackerInspectionPageView_NotesDate = 2131362004;
			
			public const int TrackerInspectionPageView_NotesTitle = 2131362005;
			
			public const int TrackerInspectionPageView_Pressure = 2131362006;
			
			public const int TrackerInspectionPageView_PressureLast = 2131362007;
			
			public const int TrackerInspectionPageView_PressureMismatch = 2131362008;
			
			public const int TrackerInspectionPageView_QRCode = 2131362009;
			
			public const int TrackerInspectionPageView_ScrollView_Divider = 2131362010;
			
			public const int TrackerInspectionPageView_Sensor = 2131362011;
			
			public const int TrackerInspectionPageView_SpareTextView = 2131362012;
			
			public const int TrackerInspectionPageView_TireId = 2131362013;
			
			public const int TrackerInspectionPageView_TireStatus = 2131362014;
			
			public const int TrackerInspectionPageView_TireStatus_Divider = 2131362015;
			
			public const int TrackerInspectionPageView_TireTemperatureCool = 2131362016;
			
			public const int TrackerInspectionPageView_TireTemperatureHot = 2131362017;
			
			public const int TrackerInspectionPageView_Toolbar = 2131362018;
			
			public const int TrackerInspectionPageView_VehicleLayout = 2131362019;
			
			public const int TrackerInspectionPhotoPageView_ImagePreview = 2131362021;
			
			public const int TrackerInspectionPhotoPageView_PhotoList = 2131362022;
			
			public const int TrackerInspectionPhotoPageView_RemovePhoto = 2131362023;
			
			public const int TrackerInspectionPhotoPageView_TakePhoto = 2131362024;
			
			public const int TrackerOdometerCreationView_Date = 2131362025;
			
			public const int TrackerOdometerCreationView_DateLayout = 2131362026;
			
			public const int TrackerOdometerCreationView_HoursCannotReadButton = 2131362027;
			
			public const int TrackerOdometerCreationView_HoursDamaged = 2131362028;
			
			public const int TrackerOdometerCreationView_HoursEstimated = 2131362029;
			
			public const int TrackerOdometerCreationView_HoursLayout = 2131362030;
			
			public const int TrackerOdometerCreationView_HoursOdometer = 2131362031;
			
			public const int TrackerOdometerCreationView_MileageCannotReadButton = 2131362032;
			
			public const int TrackerOdometerCreationView_MileageDamaged = 2131362033;
			
			public const int TrackerOdometerCreationView_MileageEstimated = 2131362034;
			
			public const int TrackerOdometerCreationView_MileageLayout = 2131362035;
			
			public const int TrackerOdometerCreationView_MileageOdometer = 2131362036;
			
			public const int TrackerRegisterNewTirePageView_Casing = 2131362037;
			
			public const int TrackerRegisterNewTirePageView_Container = 2131362038;
			
			public const int TrackerRegisterNewTirePageView_DotAge = 2131362039;
			
			public const int TrackerRegisterNewTirePageView_ExistingHours = 2131362040;
			
			public const int TrackerRegisterNewTirePageView_ExistingMileage = 2131362041;
			
			public const int TrackerRegisterNewTirePageView_Location = 2131362042;
			
			public const int TrackerRegisterNewTirePageView_PurchaseType = 2131362043;
			
			public const int TrackerRegisterNewTirePageView_RegisterButton = 2131362044;
			
			public const int TrackerRegisterNewTirePageView_RegistrationList = 2131362045;
			
			public const int TrackerRegisterNewTirePageView_Retread = 2131362046;
			
			public const int TrackerRegisterNewTirePageView_RetreadDot = 2131362047;
			
			public const int TrackerRegisterNewTirePageView_RetreadProduct = 2131362048;
			
			public const int TrackerRegisterNewTirePageView_RetreadTimes = 2131362049;
			
			public const int TrackerRegisterNewTirePageView_Rtd1 = 2131362050;
			
			public const int TrackerRegisterNewTirePageView_Rtd2 = 2131362051;
			
			public const int TrackerRegisterNewTirePageView_Scrollview = 2131362052;
			
			public const int TrackerRegisterNewTirePageView_Separator = 2131362053;
			
			public const int TrackerRegisterNewTirePageView_TableHeader = 2131362054;
			
			public const int TrackerRegisterNewTirePageView_TireId = 2131362055;
			
			public const int TrackerRegisterNewTireRegistrationListItem_Casing = 2131362056;
			
			public const int TrackerRegisterNewTireRegistrationListItem_DotAge = 2131362057;
			
			public const int TrackerRegisterNewTireRegistrationListItem_PurchaseType = 2131362058;
			
			public const int TrackerRegisterNewTireRegistrationListItem_Rtd1 = 2131362059;
			
			public const int TrackerRegisterNewTireRegistrationListItem_Rtd2 = 2131362060;
			
			public const int TrackerRegisterNewTireRegistrationListItem_TireId = 2131362061;
			
			public const int TrackerTireCardCasingDetail_Casing = 2131362062;
			
			public const int TrackerTireCardCasingDetail_Location = 2131362063;
			
			public const int TrackerTireCardCasingDetail_NewTireDOT = 2131362064;
			
			public const int TrackerTireCardCasingDetail_Notes = 2131362065;
			
			public const int TrackerTireCardCasingDetail_PrimaryId = 2131362066;
			
			public const int TrackerTireCardCasingDetail_RetreadDOT = 2131362067;
			
			public const int TrackerTireCardCasingDetail_SecondaryId = 2131362068;
			
			public const int TrackerTireCardInstallHistoryList_List = 2131362069;
			
			public const int TrackerTireCardInstallHistory_Date = 2131362070;
			
			public const int TrackerTireCardInstallHistory_Position = 2131362071;
			
			public const int TrackerTireCardInstallHistory_Type = 2131362072;
			
			public const int TrackerTireCardInstallHistory_Vehicle = 2131362073;
			
			public const int TrackerTireCardPerformanceSummary_LastCondition = 2131362074;
			
			public const int TrackerTireCardPerformanceSummary_LastSeenOn = 2131362075;
			
			public const int TrackerTireCardPerformanceSummary_RemainingTread_Label = 2131362076;
			
			public const int TrackerTireCardPerformanceSummary_RemainingTread_Percent = 2131362077;
			
			public const int TrackerTireCardPerformanceSummary_RemainingTread_Unit = 2131362078;
			
			public const int TrackerTireCardPerformanceSummary_RemainingTread_Value = 2131362079;
			
			public const int TrackerTireCardPerformanceSummary_Status = 2131362080;
			
			public const int TrackerTireCardPerformanceSummary_TotalHours = 2131362081;
			
			public const int TrackerTireCardPerformanceSummary_TotalMileage = 2131362082;
			
			public const int TrackerTireCardRetreadHistoryList_List = 2131362083;
			
			public const int TrackerTireCardRetreadHistory_Date = 2131362084;
			
			public const int TrackerTireCardRetreadHistory_Pattern = 2131362085;
			
			public const int TrackerTireCardSectionHeader_Heading = 2131362086;
			
			public const int TrackerTireCardServiceHistoryList_List = 2131362087;
			
			public const int TrackerTireCardServiceHistory_Date = 2131362088;
			
			public const int TrackerTireCardServiceHistory_Service = 2131362089;
			
			public const int TrackerTireCard_PageSections = 2131362090;
			
			public const int TrackerTireDatabaseListItem_Casing = 2131362091;
			
			public const int TrackerTireDatabaseListItem_Status = 2131362092;
			
			public const int TrackerTireDatabaseListItem_TireId = 2131362093;
			
			public const int TrackerTireDatabasePageView_Instructions = 2131362094;
			
			public const int TrackerTireDatabasePageView_ListView = 2131362095;
			
			public const int TrackerTireDatabasePageView_Location = 2131362096;
			
			public const int TrackerTireDatabasePageView_NoTiresFound = 2131362097;
			
			public const int TrackerTireDatabasePageView_QRCode = 2131362098;
			
			public const int TrackerTireDatabasePageView_ResultsHeader = 2131362099;
			
			public const int TrackerTireDatabasePageView_SearchBar = 2131362100;
			
			public const int TrackerTireDatabasePageView_TireStatus = 2131362101;
			
			public const int TrackerTireRotationlMountingPositionListItem_Container = 2131362113;
			
			public const int TrackerTireRotationMountingPositionListItem_LastPosition = 2131362102;
			
			public const int TrackerTireRotationMountingPositionListItem_MountingPosition = 2131362103;
			
			public const int TrackerTireRotationMountingPositionListItem_TireId = 2131362104;
			
			public const int TrackerTireRotationPageView_MountingPositionList = 2131362105;
			
			public const int TrackerTireRotationPageView_MountingPositionTitle = 2131362106;
			
			public const int TrackerTireRotationPageView_UnassignedList = 2131362107;
			
			public const int TrackerTireRotationPageView_UnassignedListInstructions = 2131362108;
			
			public const int TrackerTireRotationPageView_UnassignedTitle = 2131362109;
			
			public const int TrackerTireRotationUnassignedListItem_Container = 2131362110;
			
			public const int TrackerTireRotationUnassignedListItem_LastPosition = 2131362111;
			
			public const int TrackerTireRotationUnassignedListItem_TireId = 2131362112;
			
			public const int TrackerVehicleConditionLayout_CriticalLabel = 2131362114;
			
			public const int TrackerVehicleConditionLayout_CriticalValue = 2131362115;
			
			public const int TrackerVehicleConditionLayout_WarningLabel = 2131362116;
			
			public const int TrackerVehicleConditionLayout_WarningValue = 2131362117;
			
			public const int TrackerVehicleDetailMountingPositionListItem_Casing = 2131362118;
			
			public const int TrackerVehicleDetailMountingPositionListItem_Container = 2131362119;
			
			public const int TrackerVehicleDetailMountingPositionListItem_FitmentDateLabel = 2131362120;
			
			public const int TrackerVehicleDetailMountingPositionListItem_FitmentDateValue = 2131362121;
			
			public const int TrackerVehicleDetailMountingPositionListItem_IssuesDateLabel = 2131362122;
			
			public const int TrackerVehicleDetailMountingPositionListItem_IssuesDateValue = 2131362123;
			
			public const int TrackerVehicleDetailMountingPositionListItem_IssuesLabel = 2131362124;
			
			public const int TrackerVehicleDetailMountingPositionListItem_IssuesLayout = 2131362125;
			
			public const int TrackerVehicleDetailMountingPositionListItem_IssuesValue = 2131362126;
			
			public const int TrackerVehicleDetailMountingPositionListItem_LowestTreadDepthLabel = 2131362127;
			
			public const int TrackerVehicleDetailMountingPositionListItem_LowestTreadDepthValue = 2131362128;
			
			public const int TrackerVehicleDetailMountingPositionListItem_MountingPosition = 2131362129;
			
			public const int TrackerVehicleDetailMountingPositionListItem_PressureLabel = 2131362130;
			
			public const int TrackerVehicleDetailMountingPositionListItem_PressureValue = 2131362131;
			
			public const int TrackerVehicleDetailMountingPositionListItem_SecondaryIdLabel = 2131362132;
			
			public const int TrackerVehicleDetailMountingPositionListItem_SecondaryIdValue = 2131362133;
			
			public const int TrackerVehicleDetailMountingPositionListItem_StatusIndicator = 2131362134;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TaskListItem_TaskDateLabel = 2131362135;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TaskListItem_TaskDateValue = 2131362136;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TaskListItem_TaskPredictiveLayout = 2131362137;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TaskListItem_TaskPredictiveValue_NotPresent = 2131362138;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TaskListItem_TaskPredictiveValue_Resolved = 2131362139;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TaskListItem_TaskPredictiveValue_Unconfirmed = 2131362140;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TaskListItem_TaskValue = 2131362141;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TasksLabel = 2131362142;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TasksLayout = 2131362143;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TasksList = 2131362144;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TireDetailIcon = 2131362145;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TireDetails = 2131362146;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TireDetailsDivider = 2131362147;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TireId = 2131362148;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TirematicsIcon = 2131362149;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TotalHoursContainer = 2131362150;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TotalHoursLabel = 2131362151;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TotalHoursUnitOfMeasure = 2131362152;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TotalHoursValue = 2131362153;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TotalMileageContainer = 2131362154;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TotalMileageLabel = 2131362155;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TotalMileageUnitOfMeasure = 2131362156;
			
			public const int TrackerVehicleDetailMountingPositionListItem_TotalMileageValue = 2131362157;
			
			public const int TrackerVehicleDetailMountingPositionListItem_UnsyncedIcon = 2131362158;
			
			public const int TrackerVehicleDetailMountingPositionList_List = 2131362159;
			
			public const int TrackerVehicleDetailMountingPositionList_RotateTires = 2131362160;
			
			public const int TrackerVehicleDetailOdometer_CreateOdometer = 2131362161;
			
			public const int TrackerVehicleDetailOdometer_Date = 2131362162;
			
			public const int TrackerVehicleDetailOdometer_Hours = 2131362163;
			
			public const int TrackerVehicleDetailOdometer_Mileage = 2131362164;
			
			public const int TrackerVehicleDetailSectionHeader_Heading = 2131362165;
			
			public const int TrackerVehicleDetailSensorListItem_Container = 2131362166;
			
			public const int TrackerVehicleDetailSensorListItem_LastCommunicatedLabel = 2131362167;
			
			public const int TrackerVehicleDetailSensorListItem_LastCommunicatedValue = 2131362168;
			
			public const int TrackerVehicleDetailSensorListItem_ManageIcon = 2131362169;
			
			public const int TrackerVehicleDetailSensorListItem_MountingPosition = 2131362170;
			
			public const int TrackerVehicleDetailSensorListItem_PressureLabel = 2131362171;
			
			public const int TrackerVehicleDetailSensorListItem_PressureValue = 2131362172;
			
			public const int TrackerVehicleDetailSensorListItem_SensorId = 2131362173;
			
			public const int TrackerVehicleDetailSensorListItem_TemperatureLabel = 2131362174;
			
			public const int TrackerVehicleDetailSensorListItem_TemperatureUnitOfMeasure = 2131362175;
			
			public const int TrackerVehicleDetailSensorListItem_TemperatureValue = 2131362176;
			
			public const int TrackerVehicleDetailSensorListItem_TirematicsIcon = 2131362177;
			
			public const int TrackerVehicleDetailSensorList_List = 2131362178;
			
			public const int TrackerVehicleDetailVehicleInformation_HP = 2131362179;
			
			public const int TrackerVehicleDetailVehicleInformation_Make = 2131362180;
			
			public const int TrackerVehicleDetailVehicleInformation_Model = 2131362181;
			
			public const int TrackerVehicleDetailVehicleLayout_VehicleLayout = 2131362182;
			
			public const int TrackerVehicleDetail_ListSelector = 2131362183;
			
			public const int TrackerVehicleDetail_ListSelector_Sensors = 2131362184;
			
			public const int TrackerVehicleDetail_ListSelector_Tires = 2131362185;
			
			public const int TrackerVehicleDetail_ListSelector_VerticalMiddleGuideline = 2131362186;
			
			public const int TrackerVehicleDetail_PageSections = 2131362187;
			
			public const int TrackerVehicleListItem_LastCommunicatedLabel = 2131362188;
			
			public const int TrackerVehicleListItem_LastCommunicatedLayout = 2131362189;
			
			public const int TrackerVehicleListItem_LastCommunicatedValue = 2131362190;
			
			public const int TrackerVehicleListItem_LastInspectedDateValue = 2131362191;
			
			public const int TrackerVehicleListItem_LastInspectedLabel = 2131362192;
			
			public const int TrackerVehicleListItem_Location = 2131362193;
			
			public const int TrackerVehicleListItem_NeedsPolicyLabel = 2131362194;
			
			public const int TrackerVehicleListItem_TirematicsIcon = 2131362195;
			
			public const int TrackerVehicleListItem_VehicleImage = 2131362196;
			
			public const int TrackerVehicleListItem_VehicleNumber = 2131362197;
			
			public const int TrackerVehiclesPage_FiltersContainer = 2131362198;
			
			public const int TrackerVehiclesPage_Filters_Overdue = 2131362199;
			
			public const int TrackerVehiclesPage_Filters_Tirematics = 2131362200;
			
			public const int TrackerVehiclesPage_Filters_UnknownTire = 2131362201;
			
			public const int TrackerVehiclesPage_NoVehiclesFound = 2131362202;
			
			public const int TrackerVehiclesPage_SearchFilter = 2131362203;
			
			public const int TrackerVehiclesPage_SearchText = 2131362204;
			
			public const int TrackerVehiclesPage_VehiclesList = 2131362205;
			
			public const int TrailerRemovalLifeRetreadEditText = 2131362206;
			
			public const int TrailerRemovalLifeTextView = 2131362207;
			
			public const int TrailerRetreadTextView = 2131362208;
			
			public const int TrailerTextView = 2131362209;
			
			public const int transitionToEnd = 2131363328;
			
			public const int transitionToStart = 2131363329;
			
			public const int transition_current_scene = 2131363330;
			
			public const int transition_layout_save = 2131363331;
			
			public const int transition_position = 2131363332;
			
			public const int transition_scene_layoutid_cache = 2131363333;
			
			public const int transition_transform = 2131363334;
			
			public const int triangle = 2131363335;
			
			public const int tvConverToLabel = 2131363336;
			
			public const int tvDeviceNumber = 2131363337;
			
			public const int tvDeviceNumberLabel = 2131363338;
			
			public const int tvEdit = 2131363339;
			
			public const int tvModelType = 2131363340;
			
			public const int tvModelTypeLabel = 2131363341;
			
			public const int tvProbeConversionInfoLabel = 2131363342;
			
			public const int tvProbePressureUnit = 2131363343;
			
			public const int tvProbeTreadDepthUnit = 2131363344;
			
			public const int tvProbeUnitLabel = 2131363345;
			
			public const int tvSoftwareVersion = 2131363346;
			
			public const int tvSoftwareVersionLabel = 2131363347;
			
			public const int tvUserPressureUnit = 2131363348;
			
			public const int tvUserTreadDepthUnit = 2131363349;
			
			public const int tv_empty_sensor_collection = 2131363350;
			
			public const int txtAssignedTo = 2131363351;
			
			public const int txtCasingValue = 2131363352;
			
			public const int txtDamageName = 2131363353;
			
			public const int txtDefault = 2131363354;
			
			public const int txtDefaultExclusiveLocation = 2131363355;
			
			public const int txtDueDate = 2131363356;
			
			public const int txtlanguages = 2131363394;
			
			public const int txtLastSeen = 2131363357;
			
			public const int txtLastSeenLabel = 2131363358;
			
			public const int txtMessage = 2131363359;
			
			public const int txtMinRTD = 2131363360;
			
			public const int txtMinRTDUnit = 2131363361;
			
			public const int txtMismatch = 2131363362;
			
			public const int txtMountingPositionDescription = 2131363363;
			
			public const int txtNewTireDemand = 2131363364;
			
			public const int txtNoOfVehicles = 2131363365;
			
			public const int txtNoSensorAssociated = 2131363366;
			
			public const int txtOutcome = 2131363367;
			
			public const int txtPassword = 2131363368;
			
			public const int txtPos = 2131363369;
			
			public const int txtPressure = 2131363370;
			
			public const int txtPressureUnit = 2131363371;
			
			public const int txtPrice = 2131363372;
			
			public const int txtProduct = 2131363373;
			
			public const int txtProgressInfo = 2131363374;
			
			public const int txtReadDirection = 2131363375;
			
			public const int txtRetreadDemand = 2131363376;
			
			public const int txtSearch = 2131363377;
			
			public const int txtSecondaryValue = 2131363378;
			
			public const int txtSelectProbe = 2131363379;
			
			public const int txtSelectProbeEdit = 2131363380;
			
			public const int txtSensor = 2131363381;
			
			public const int txtSeparator = 2131363382;
			
			public const int txtStartingSide = 2131363383;
			
			public const int txtStatus = 2131363384;
			
			public const int txtStrMismatch = 2131363385;
			
			public const int txtStrPressure = 2131363386;
			
			public const int txtStrSuggestedService = 2131363387;
			
			public const int txtSuggestedService = 2131363388;
			
			public const int txtTireMaticsDongle = 2131363390;
			
			public const int txtTitle = 2131363391;
			
			public const int txtTMSensorId = 2131363389;
			
			public const int txtTyreDirection = 2131363392;
			
			public const int txtYearlyPurchase = 2131363393;
			
			public const int @unchecked = 2131363395;
			
			public const int uniform = 2131363396;
			
			public const int unlabeled = 2131363397;
			
			public const int unsentScrappedInspectionListTireCount = 2131363398;
			
			public const int unsentScrappedInspectionListTitle = 2131363399;
			
			public const int unsentScrappedInspectionListView = 2131363400;
			
			public const int unsentScrappedInspectionsSectionText = 2131363401;
			
			public const int unsentScrappedInspectionsTitle = 2131363402;
			
			public const int unsentYardCheckListStatusLabel = 2131363403;
			
			public const int unsentYardCheckListStatusValue = 2131363404;
			
			public const int unsentYardCheckListTitle = 2131363405;
			
			public const int unsentYardCheckListUploadPrompt = 2131363406;
			
			public const int unsentYardCheckListUploadValue = 2131363407;
			
			public const int unsentYardCheckListVehiclesCount = 2131363408;
			
			public const int unsentYardCheckListVehiclesLabel = 2131363409;
			
			public const int unsentYardCheckListView = 2131363410;
			
			public const int unsentYardCheckLocationTitle = 2131363411;
			
			public const int unsentYardCheckSectionText = 2131363412;
			
			public const int untrackedInspectionContainer = 2131363413;
			
			public const int UntrackedInspectionDetails_AddNote = 2131362210;
			
			public const int UntrackedInspectionDetails_BaseLine = 2131362211;
			
			public const int UntrackedInspectionDetails_BottomNavigationLayout = 2131362212;
			
			public const int UntrackedInspectionDetails_BottomNavigationLine = 2131362213;
			
			public const int UntrackedInspectionDetails_BottomNavigation_Confirm = 2131362214;
			
			public const int UntrackedInspectionDetails_BottomNavigation_Current = 2131362215;
			
			public const int UntrackedInspectionDetails_BottomNavigation_Next = 2131362216;
			
			public const int UntrackedInspectionDetails_BottomNavigation_Previous = 2131362217;
			
			public const int UntrackedInspectionDetails_BtnPressureRefresh = 2131362218;
			
			public const int UntrackedInspectionDetails_Camera = 2131362219;
			
			public const int UntrackedInspectionDetails_Casing = 2131362220;
			
			public const int UntrackedInspectionDetails_CasingContainerGroup = 2131362221;
			
			public const int UntrackedInspectionDetails_CasingGroup = 2131362222;
			
			public const int UntrackedInspectionDetails_CasingHeader = 2131362223;
			
			public const int UntrackedInspectionDetails_CasingHeaderGroup = 2131362224;
			
			public const int UntrackedInspectionDetails_CasingIcon = 2131362225;
			
			public const int UntrackedInspectionDetails_CasingToggleHeader = 2131362226;
			
			public const int UntrackedInspectionDetails_CasingValueHeader = 2131362227;
			
			public const int UntrackedInspectionDetails_Condition = 2131362228;
			
			public const int UntrackedInspectionDetails_ConditionGroup = 2131362229;
			
			public const int UntrackedInspectionDetails_ConditionIcon = 2131362230;
			
			public const int UntrackedInspectionDetails_DepthGroup = 2131362231;
			
			public const int UntrackedInspectionDetails_DepthSectionDivider = 2131362232;
			
			public const int UntrackedInspectionDetails_DetailConstraintLayout = 2131362233;
			
			public const int UntrackedInspectionDetails_DetailsVehicleLayout = 2131362234;
			
			public const int UntrackedInspectionDetails_EndCaseDivider = 2131362235;
			
			public const int UntrackedInspectionDetails_EndExpandDivider = 2131362236;
			
			public const int UntrackedInspectionDetails_ExtValveGroup = 2131362237;
			
			public const int UntrackedInspectionDetails_IsLifeGroup = 2131362239;
			
			public const int UntrackedInspectionDetails_IsRegroove = 2131362240;
			
			public const int UntrackedInspectionDetails_IsRegrooveGroup = 2131362241;
			
			public const int UntrackedInspectionDetails_IsRetread = 2131362242;
			
			public const int UntrackedInspectionDetails_IsRetreadGroup = 2131362243;
			
			public const int UntrackedInspectionDetails_IsRetreadLabel = 2131362244;
			
			public const int UntrackedInspectionDetails_IV = 2131362238;
			
			public const int UntrackedInspectionDetails_Label_Casing = 2131362245;
			
			public const int UntrackedInspectionDetails_Label_Condition = 2131362246;
			
			public const int UntrackedInspectionDetails_Label_Depth = 2131362247;
			
			public const int UntrackedInspectionDetails_Label_ExtValve = 2131362248;
			
			public const int UntrackedInspectionDetails_Label_IsRegroove = 2131362250;
			
			public const int UntrackedInspectionDetails_Label_IV = 2131362249;
			
			public const int UntrackedInspectionDetails_Label_Life = 2131362251;
			
			public const int UntrackedInspectionDetails_Label_Pressure = 2131362252;
			
			public const int UntrackedInspectionDetails_Label_PullPoint = 2131362253;
			
			public const int UntrackedInspectionDetails_Label_Retread = 2131362254;
			
			public const int UntrackedInspectionDetails_Label_Serial = 2131362255;
			
			public const int UntrackedInspectionDetails_Label_SuggestedService = 2131362256;
			
			public const int UntrackedInspectionDetails_Label_Target = 2131362258;
			
			public const int UntrackedInspectionDetails_Label_TPMSSensor = 2131362257;
			
			public const int UntrackedInspectionDetails_Label_ValveCap = 2131362259;
			
			public const int UntrackedInspectionDetails_Life = 2131362260;
			
			public const int UntrackedInspectionDetails_MpConstraintLayout = 2131362261;
			
			public const int UntrackedInspectionDetails_MpLayoutGroup = 2131362262;
			
			public const int UntrackedInspectionDetails_MpVehicleLayout = 2131362263;
			
			public const int UntrackedInspectionDetails_Pressure = 2131362264;
			
			public const int UntrackedInspectionDetails_PressureGroup = 2131362265;
			
			public const int UntrackedInspectionDetails_PressureLockBtn = 2131362266;
			
			public const int UntrackedInspectionDetails_PressureProgressRing = 2131362267;
			
			public const int UntrackedInspectionDetails_PressureSectionDivider = 2131362268;
			
			public const int UntrackedInspectionDetails_PullPoint = 2131362269;
			
			public const int UntrackedInspectionDetails_PullPointUnit = 2131362270;
			
			public const int UntrackedInspectionDetails_Retread = 2131362275;
			
			public const int UntrackedInspectionDetails_RetreadGroup = 2131362276;
			
			public const int UntrackedInspectionDetails_RetreadIcon = 2131362277;
			
			public const int UntrackedInspectionDetails_RTD1 = 2131362271;
			
			public const int UntrackedInspectionDetails_RTD2 = 2131362272;
			
			public const int UntrackedInspectionDetails_RTD3 = 2131362273;
			
			public const int UntrackedInspectionDetails_RTD4 = 2131362274;
			
			public const int UntrackedInspectionDetails_ScrollView = 2131362278;
			
			public const int UntrackedInspectionDetails_Serial = 2131362279;
			
			public const int UntrackedInspectionDetails_SerialGroup = 2131362280;
			
			public const int UntrackedInspectionDetails_SpareTextView = 2131362281;
			
			public const int UntrackedInspectionDetails_StartCaseDivider = 2131362282;
			
			public const int UntrackedInspectionDetails_SuggestedService = 2131362283;
			
			public const int UntrackedInspectionDetails_SuggestedServiceGroup = 2131362284;
			
			public const int UntrackedInspectionDetails_SuggestedServiceIcon = 2131362285;
			
			public const int UntrackedInspectionDetails_Target = 2131362289;
			
			public const int UntrackedInspectionDetails_TargetUnit = 2131362290;
			
			public const int UntrackedInspectionDetails_ToggleIsMultiplePosition = 2131362291;
			
			public const int UntrackedInspectionDetails_ToggleMissingExtValve = 2131362292;
			
			public const int UntrackedInspectionDetails_ToggleMissingValueCap = 2131362293;
			
			public const int UntrackedInspectionDetails_ToggleReplaceExtValve = 2131362294;
			
			public const int UntrackedInspectionDetails_ToggleReplaceValueCap = 2131362295;
			
			public const int UntrackedInspectionDetails_Toolbar = 2131362296;
			
			public const int UntrackedInspectionDetails_TPMSSensor = 2131362286;
			
			public const int UntrackedInspectionDetails_TPMSSensorGroup = 2131362287;
			
			public const int UntrackedInspectionDetails_TPMSSensorLockBtn = 2131362288;
			
			public const int UntrackedInspectionDetails_ValveCapGroup = 2131362297;
			
			public const int UntrackedInspectionDetails_VehicleInfoGroup = 2131362298;
			
			public const int UntrackedInspectionDetails_VehicleInfoIconGroup = 2131362299;
			
			public const int UntrackedInspectionPage_Comment = 2131362300;
			
			public const int UntrackedInspectionPage_Date = 2131362301;
			
			public const int UntrackedInspectionPage_Label_Comment = 2131362302;
			
			public const int UntrackedInspectionPage_Label_Date = 2131362303;
			
			public const int UntrackedInspectionPage_Label_Temp = 2131362304;
			
			public const int UntrackedInspectionPage_Toggle_Cold = 2131362305;
			
			public const int UntrackedInspectionPage_Toggle_Hot = 2131362306;
			
			public const int UntrackedInspectionPhotoItem_DamageCondition = 2131362307;
			
			public const int UntrackedInspectionPhotoItem_ImageView = 2131362308;
			
			public const int UntrackedInspectionPhotoItem_MountingPosition = 2131362309;
			
			public const int UntrackedInspectionPhotoPage_Viewpager = 2131362310;
			
			public const int UntrackedInspectionVehiclesPage_Filter = 2131362338;
			
			public const int UntrackedInspectionVehiclesPage_SearchMessage = 2131362339;
			
			public const int UntrackedInspectionVehiclesPage_SearchText = 2131362340;
			
			public const int UntrackedInspectionVehiclesPage_VehicleList = 2131362341;
			
			public const int UntrackedInspectionVehiclesReportPage_Comment = 2131362342;
			
			public const int UntrackedInspectionVehiclesReportPage_Date = 2131362343;
			
			public const int UntrackedInspectionVehiclesReportPage_IsIncludePhoto = 2131362344;
			
			public const int UntrackedInspectionVehiclesReportPage_IsWarningCritical = 2131362345;
			
			public const int UntrackedInspectionVehiclesReportPage_Location = 2131362346;
			
			public const int UntrackedInspectionVehiclesReportPage_TIL_Comment = 2131362347;
			
			public const int UntrackedInspectionVehiclesReportPage_TIL_Date = 2131362348;
			
			public const int UntrackedInspectionVehiclesReportPage_TIL_Location = 2131362349;
			
			public const int UntrackedInspectionVehiclesReportPage_TIL_To = 2131362350;
			
			public const int UntrackedInspectionVehiclesReportPage_To = 2131362351;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionList_EditInspection = 2131362311;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionList_List = 2131362312;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListItem_ConditionMessage = 2131362313;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListItem_IssuesLabel = 2131362314;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListItem_Photo = 2131362315;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListItem_PressureMessage = 2131362316;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListItem_StatusIndicator = 2131362317;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListItem_SuggestedServices = 2131362318;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListItem_SuggestedServicesLabel = 2131362319;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListItem_TreadDepthMessage = 2131362320;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListSectionHeader_CashingProductName = 2131362321;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListSectionHeader_LowestDepth_Label = 2131362322;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListSectionHeader_LowestDepth_Value = 2131362323;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListSectionHeader_MountingPosition = 2131362324;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListSectionHeader_Pressure_Label = 2131362325;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListSectionHeader_Pressure_Value = 2131362326;
			
			public const int UntrackedInspectionVehicleSummaryMountingPositionsListSectionHeader_StatusIndicator = 2131362327;
			
			public const int UntrackedInspectionVehicleSummaryOdometer_CreateOdometer = 2131362328;
			
			public const int UntrackedInspectionVehicleSummaryOdometer_Date = 2131362329;
			
			public const int UntrackedInspectionVehicleSummaryOdometer_EditOdometer = 2131362330;
			
			public const int UntrackedInspectionVehicleSummaryOdometer_Hours = 2131362331;
			
			public const int UntrackedInspectionVehicleSummaryOdometer_Mileage = 2131362332;
			
			public const int UntrackedInspectionVehicleSummaryVehicleInformation_HP = 2131362333;
			
			public const int UntrackedInspectionVehicleSummaryVehicleInformation_Make = 2131362334;
			
			public const int UntrackedInspectionVehicleSummaryVehicleInformation_Model = 2131362335;
			
			public const int UntrackedInspectionVehicleSummaryVehicleLayout_VehicleLayout = 2131362336;
			
			public const int UntrackedInspectionVehicleSummary_ExpandableListView = 2131362337;
			
			public const int UntractedInspectionSearchFilter_Days = 2131362352;
			
			public const int UntractedInspectionSearchFilter_DaysAgo = 2131362353;
			
			public const int UntractedInspectionSearchFilter_LastInspection = 2131362354;
			
			public const int UntractedInspectionSearchFilter_OnlyShow = 2131362355;
			
			public const int UntractedInspectionSearchFilter_SeverityOfIssues = 2131362356;
			
			public const int UntractedInspectionSearchFilter_SortBy = 2131362357;
			
			public const int UntractedInspectionSearchFilter_VehicleLastSeenOver = 2131362358;
			
			public const int UntractedInspectionVehicleListItem_CountContainer = 2131362359;
			
			public const int UntractedInspectionVehicleListItem_CriticalCount = 2131362360;
			
			public const int UntractedInspectionVehicleListItem_CriticalIcon = 2131362361;
			
			public const int UntractedInspectionVehicleListItem_Divider = 2131362362;
			
			public const int UntractedInspectionVehicleListItem_LastInspectionDateTime = 2131362363;
			
			public const int UntractedInspectionVehicleListItem_LastSeen = 2131362364;
			
			public const int UntractedInspectionVehicleListItem_OverviewLayout = 2131362365;
			
			public const int UntractedInspectionVehicleListItem_SecondaryValue = 2131362366;
			
			public const int UntractedInspectionVehicleListItem_Space = 2131362367;
			
			public const int UntractedInspectionVehicleListItem_VehicleLayout = 2131362368;
			
			public const int UntractedInspectionVehicleListItem_VehicleNumber = 2131362369;
			
			public const int UntractedInspectionVehicleListItem_WarningCount = 2131362370;
			
			public const int UntractedInspectionVehicleListItem_WarningIcon = 2131362371;
			
			public const int UntractedInspectionVehicleSummarySectionHeader_Heading = 2131362372;
			
			public const int up = 2131363414;
			
			public const int useLogo = 2131363415;
			
			public const int useQRCodeLabel = 2131363416;
			
			public const int useQRCodeValue = 2131363417;
			
			public const int username = 2131363418;
			
			public const int vehiceDetails_AxlePressureMismatch = 2131363419;
			
			public const int vehiceDetails_DualPressureMismatch = 2131363420;
			
			public const int vehiceDetails_MaxDaysNotSeen = 2131363421;
			
			public const int vehicleApplyPolicySwitchLayout = 2131363422;
			
			public const int vehicleDetailsAutoInflationContainer = 2131363423;
			
			public const int vehicleDetailsPageLayout = 2131363424;
			
			public const int vehicleDetailsPolicyAxleCode = 2131363425;
			
			public const int vehicleDetailsPolicyPressure = 2131363426;
			
			public const int vehicleDetailsPolicyPressureErrorText = 2131363427;
			
			public const int vehicleDetailsPolicyPullpoint = 2131363428;
			
			public const int vehicleDetailsPolicyPullpointErrorText = 2131363429;
			
			public const int vehicleDetailsPolicyRelativeLayout = 2131363430;
			
			public const int VehicleDetailsSelectPolicy = 2131362373;
			
			public const int vehicledetails_axledetailsListview = 2131363452;
			
			public const int vehicleDetails_CriticalLimit = 2131363431;
			
			public const int vehicleDetails_PolicyDetailsHeader = 2131363432;
			
			public const int vehicleDetails_vehicleLayout = 2131363434;
			
			public const int vehicleDetails_WarningLimit = 2131363433;
			
			public const int vehicleItemGridLayout = 2131363435;
			
			public const int vehicleItemListItem = 2131363436;
			
			public const int vehicleLayout = 2131363437;
			
			public const int VehicleLayoutActionButton = 2131362374;
			
			public const int VehicleLayoutHolder = 2131362375;
			
			public const int VehicleLayoutTitle = 2131362376;
			
			public const int VehicleLayoutTitleBar = 2131362377;
			
			public const int vehicleRegistration_ApplyFleetPolicy = 2131363438;
			
			public const int vehicleRegistration_AutoInflationHeader = 2131363439;
			
			public const int vehicleRegistration_AxlesHeader = 2131363440;
			
			public const int vehicleRegistration_createFleetPolicyButton = 2131363449;
			
			public const int vehicleRegistration_createVehiclePolicyButton = 2131363450;
			
			public const int vehicleRegistration_FirstPage = 2131363441;
			
			public const int vehicleRegistration_GeneralHeader = 2131363442;
			
			public const int vehicleRegistration_SecondPage = 2131363443;
			
			public const int VehicleRegistration_ShowSpareTire = 2131362378;
			
			public const int VehicleRegistration_TPMSEquipped = 2131362379;
			
			public const int VehicleRegistration_TPMSEquippedLayout = 2131362380;
			
			public const int vehicleRegistration_TrackByDivider = 2131363444;
			
			public const int vehicleRegistration_TrackByErrors = 2131363445;
			
			public const int vehicleRegistration_TrackByHours = 2131363446;
			
			public const int vehicleRegistration_TrackByHoursLayout = 2131363447;
			
			public const int vehicleRegistration_TrackByMileage = 2131363448;
			
			public const int VehicleRegistration_VehicleHousepower = 2131362381;
			
			public const int VehicleRegistration_VehicleLayout = 2131362382;
			
			public const int VehicleRegistration_VehicleLocation = 2131362383;
			
			public const int VehicleRegistration_VehicleMake = 2131362384;
			
			public const int VehicleRegistration_VehicleModel = 2131362385;
			
			public const int VehicleRegistration_VehicleNumber = 2131362386;
			
			public const int VehicleRegistration_VehicleTireSizes = 2131362387;
			
			public const int VehicleRegistration_VehicleType = 2131362388;
			
			public const int vehiclesListView = 2131363453;
			
			public const int VehiclesPageListView = 2131362389;
			
			public const int vehicleTypesListView = 2131363451;
			
			public const int VerticalPageDividerGuideLine = 2131362390;
			
			public const int vguideline = 2131363454;
			
			public const int view = 2131363455;
			
			public const int viewpager = 2131363458;
			
			public const int view_offset_helper = 2131363456;
			
			public const int view_tree_saved_state_registry_owner = 2131363457;
			
			public const int visible = 2131363459;
			
			public const int visible_removing_fragment_view_tag = 2131363460;
			
			public const int WarningLayout = 2131362391;
			
			public const int WheelPositionLabel = 2131362392;
			
			public const int wide = 2131363461;
			
			public const int withText = 2131363462;
			
			public const int wrap = 2131363463;
			
			public const int wrap_content = 2131363464;
			
			public const int yardcheckcontainer = 2131363475;
			
			public const int yardcheckinspectionbottom_panel = 2131363511;
			
			public const int yardcheckinspectionwrapper_control = 2131363512;
			
			public const int yardcheckinspection_added_camera = 2131363477;
			
			public const int yardcheckinspection_added_notes = 2131363478;
			
			public const int yardcheckinspection_added_pt = 2131363479;
			
			public const int yardcheckinspection_add_notes = 2131363476;
			
			public const int yardcheckinspection_conditionsLabel = 2131363481;
			
			public const int yardcheckinspection_conditionsLayout = 2131363482;
			
			public const int yardcheckinspection_conditionValue = 2131363480;
			
			public const int yardcheckinspection_inaccssiblevalvelayout = 2131363483;
			
			public const int yardcheckinspection_inspectionStandards = 2131363484;
			
			public const int yardcheckinspection_ivLabel = 2131363485;
			
			public const int yardcheckinspection_ivValue = 2131363486;
			
			public const int yardcheckinspection_listView = 2131363487;
			
			public const int yardcheckinspection_mismatchPressurelabel = 2131363488;
			
			public const int yardcheckinspection_mismatchTreadDepthlabel = 2131363489;
			
			public const int yardcheckinspection_nextButton = 2131363490;
			
			public const int yardcheckinspection_performanceTrackTreadDepthlabel = 2131363491;
			
			public const int yardcheckinspection_performance_track = 2131363492;
			
			public const int yardcheckinspection_positionlabel = 2131363493;
			
			public const int yardcheckinspection_pressureInput = 2131363494;
			
			public const int yardcheckinspection_pressureLabel = 2131363495;
			
			public const int yardcheckinspection_pressurelayout = 2131363498;
			
			public const int yardcheckinspection_pressureLockIcon = 2131363496;
			
			public const int yardcheckinspection_pressureMax = 2131363497;
			
			public const int yardcheckinspection_previousButton = 2131363499;
			
			public const int yardcheckinspection_retreadLabel = 2131363500;
			
			public const int yardcheckinspection_retreadlayout = 2131363502;
			
			public const int yardcheckinspection_retreadValue = 2131363501;
			
			public const int yardcheckinspection_scrollView = 2131363503;
			
			public const int yardcheckinspection_tirematicsIcon = 2131363504;
			
			public const int yardcheckinspection_tiresize = 2131363505;
			
			public const int YardCheckInspection_TopLayout = 2131362393;
			
			public const int yardcheckinspection_treaddepthInput = 2131363509;
			
			public const int yardcheckinspection_treadDepthLabel = 2131363506;
			
			public const int yardcheckinspection_treadDepthlayout = 2131363508;
			
			public const int yardcheckinspection_treadDepthMax = 2131363507;
			
			public const int yardcheckinspection_vehicleLayout = 2131363510;
			
			public const int yardcheckReport_container = 2131363466;
			
			public const int yardcheckReport_emailLabel = 2131363467;
			
			public const int yardcheckReport_emailValue = 2131363468;
			
			public const int YardCheckVehicleListItem_CheckMark = 2131362394;
			
			public const int YardCheckVehicleListItem_CheckMarkLayout = 2131362395;
			
			public const int YardCheckVehicleListItem_DeleteIcon = 2131362396;
			
			public const int YardCheckVehicleListItem_ImmediateActionsContainer = 2131362397;
			
			public const int YardCheckVehicleListItem_ImmediateActionsLabel = 2131362398;
			
			public const int YardCheckVehicleListItem_ImmediateActionsValue = 2131362399;
			
			public const int YardCheckVehicleListItem_LastInspectionContainer = 2131362400;
			
			public const int YardCheckVehicleListItem_LastInspectionLabel = 2131362401;
			
			public const int YardCheckVehicleListItem_LastInspectionValue = 2131362402;
			
			public const int YardCheckVehicleListItem_NeedsPolicy = 2131362403;
			
			public const int YardCheckVehicleListItem_PerformanceTrackingIcon = 2131362404;
			
			public const int YardCheckVehicleListItem_TirematicsIcon = 2131362405;
			
			public const int YardCheckVehicleListItem_VehicleImage = 2131362406;
			
			public const int YardCheckVehicleListItem_VehicleNumber = 2131362407;
			
			public const int YardCheckVehicleListItem_VehicleType = 2131362408;
			
			public const int YardCheckVehicleListItem_WarningLabel = 2131362409;
			
			public const int YardCheckVehicleListItem_WarningsContainer = 2131362411;
			
			public const int YardCheckVehicleListItem_WarningValue = 2131362410;
			
			public const int yardCheckVehiclesInspected = 2131363465;
			
			public const int yardcheckvehiclesListContainer = 2131363513;
			
			public const int YardCheckVehiclesList_RecyclerView = 2131362412;
			
			public const int yardcheckvehicles_searchText = 2131363514;
			
			public const int yardcheck_camera_imagepreview = 2131363469;
			
			public const int yardcheck_camera_layout = 2131363470;
			
			public const int yardcheck_camera_layout_remove = 2131363471;
			
			public const int yardcheck_camera_removephoto = 2131363472;
			
			public const int yardcheck_camera_selectphoto = 2131363473;
			
			public const int yardcheck_camera_takephoto = 2131363474;
			
			public const int yardhcheckinspectionlistitem_titledivider = 2131363516;
			
			public const int yardhcheckinspectionlistitem_titledivider1 = 2131363517;
			
			public const int yardhcheckinspection_topdivider = 2131363515;
		}
	}
}
#pragma warning restore 1591
