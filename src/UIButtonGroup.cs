/*
 * Turns a GAF clip's child buttons into a paged or scrollable selection group, with prev/next
 * navigation and page transitions. Start or startButtonGroup runs the setup once. It finds the
 * group clip, wraps each item button in a UIButton, sorts the buttons by the number at the end of
 * their parent's name, and hooks up the navigation clips. Navigation clicks play "transition_a_b"
 * on the group clip. FixedUpdate then waits for that sequence to finish, switches to "page_n" and
 * hides the buttons that are off the page. Item clicks update nroButtonSelected and fire
 * OnSelected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using GAF.Core;
using GAF.Objects;

public class UIButtonGroup : MonoBehaviour {

	public string buttonGroupName;
	public string buttonsName;
	public string mcInsideButtonName;

	/// <summary>
	/// Number of item buttons per page. It is used both as the divisor for the page count and as
	/// the size of each page's slice of groupItemButtons.
	/// </summary>
	public int buttonsPerPage;

	GameObject buttonGroupGObj;

	// Pages
	int currentPage = 1;
	int pages;

	/// <summary>
	/// Icon clip objects collected by UpdateButtonIdAndIconFrameToMatchIconNumber; setIconFrame
	/// reads them later.
	/// </summary>
	ArrayList iconos = new ArrayList();

	// Navigation variables
	GameObject prevPageBtn;
	GameObject nextPageBtn;
	/// <summary>
	/// Holds the prev/next clip objects themselves, while their MCButtonManager sits on each clip's
	/// parent; setListenersBotonesNavegacion relies on that split.
	/// </summary>
	ArrayList botonesNavegacion = new ArrayList();
	bool checkPrevStateEnd;
	bool checkNextStateEnd;
	
	// Transition variables
	bool transitionEnd;
	string currentTransition;
	/// <summary>
	/// Both are set by showTransitions and compared in FixedUpdate to detect when the running
	/// transition has completed.
	/// </summary>
	string sequenceTarget;

	// MC Background
	MovieClip bgMC;

	public Text pageTextfield;

	//VARIABLES PARA CONTROLADOR DE TABS
	public bool isTabController;
	
	/// <summary>
	/// One-based number of the selected item button, matching the id parsed from its parent name; 0
	/// means nothing is selected.
	/// </summary>
	public int nroButtonSelected;
	/// <summary>
	/// Either a single one-based button number ("5") or an inclusive range "first,last" ("3,7"), as
	/// parsed by getInitAndEnd.
	/// </summary>
	public string cantBotonesLocked;
	public string cantBotonesNotEnoughMoney;

	public bool scrollable;
	List<GameObject> masks = new List<GameObject>();
	int posPrimerBoton;

	public bool containsScrollRect;
	ScrollRect scrollRect;
	EventTrigger myEventTrigger;

	bool buttonIniciado;

	List<UIButton> groupItemButtons;
	List<UIButton> navigationButtons;
	int botonPressedForDrag;

	public OnSelectedEvent OnSelected;

	public int BotonPressedForDrag {
		get { return botonPressedForDrag; }
	}

	public EventTrigger MyEventTrigger {
		get { return myEventTrigger; }
	}

	public ScrollRect ScrollRect {
		get { return scrollRect; }
	}

	public int PosPrimerBoton {
		get { return posPrimerBoton; }
	}

	public void setPosPrimerBoton(int posPrimerBoton){
		this.posPrimerBoton = posPrimerBoton;
	}



	/// <summary>
	/// Start and startButtonGroup share the buttonIniciado guard, so whichever runs first does the
	/// setup and the other does nothing. Scrollable groups skip the paging and navigation setup.
	/// </summary>
	private void Start() {
		if (!buttonIniciado) {
			initializeButtons();
			buttonIniciado = true;
			if(!scrollable){
				InitializePages();
				setListenersBotonesNavegacion();
				setTextfield();	
			}

			print("START " + transform.name + " - transform.parent. " + transform.parent.name);
		}
	}
	
	public void startButtonGroup(){
		if (!buttonIniciado) {
			initializeButtons();
			buttonIniciado = true;
			if(!scrollable){
				InitializePages();
				setListenersBotonesNavegacion();
				setTextfield();	
			}
		}
	}

	#region Initialize methods
	/// <summary>
	/// The order matters: the group clip must be found before item and navigation buttons are
	/// searched under it, and the items must be sorted before ids and icon frames are assigned.
	/// </summary>
	void initializeButtons () {
		buttonGroupGObj = FindButtonGroupGObj();

		if (buttonGroupGObj.GetComponent<MovieClip> () == null) {
			buttonGroupGObj.AddComponent<MovieClip>();
		}
		bgMC = buttonGroupGObj.GetComponent<MovieClip> ();
		bgMC.DontPlayAutomatically ();
		bgMC.setSequence ("page_1", false, true);

		FindAndInitializeGroupItemButtons();
		
		foreach (UIButton uiBtn in groupItemButtons) {
			UpdateButtonIdAndIconFrameToMatchIconNumber(uiBtn);
		}
		
		FindAndInitializeNavigationButtons();
		setButtons ();
	}
	
	/// <summary>
	/// When mcGObj is omitted, the button object carries its own MovieClip. Non-scrollable groups
	/// get click handling here, while scrollable ones get it later through setListenersBotones. The
	/// button is appended, so one added after setup is not re-sorted.
	/// </summary>
	public void AddAndInitializeItemGroupButton(GameObject newButtonGObj, GameObject mcGObj = null) {
		if (mcGObj == null) {
			mcGObj = newButtonGObj;
		}

		MovieClip mc = mcGObj.GetComponent<MovieClip> ();
		if (mc == null) {
			mc = GameObjectUtils.AddComponent<MovieClip>(mcGObj);
		}

		UIButton uiBtn = newButtonGObj.GetComponent<UIButton> ();
		if (uiBtn == null) {
			uiBtn = GameObjectUtils.AddComponent<UIButton>(newButtonGObj);
		}

		if (!scrollable) {uiBtn.hasSelectState = true; 	uiBtn.AddOnClickCallback (OnButtonClicked);}
		groupItemButtons.Add (uiBtn);
	}

	public int CurrentPage {
		get { return currentPage; }
	}

	public List<UIButton> GroupItemButtons {
		get { return groupItemButtons; }
		set { groupItemButtons = value; }
	}

	void setTextfield(){
		if (pageTextfield != null) {
			pageTextfield.text = currentPage+"/"+pages;
		}
	}
	#endregion

	public void setBotonPressedForDrag(int botonPressedForDrag) {
		this.botonPressedForDrag = botonPressedForDrag;
	}

	#region Initialize Support methods
	/// <summary>
	/// Returns the first child GAFMovieClip, in GetComponentsInChildren order, whose name contains
	/// "_clip", or null if there is none.
	/// </summary>
	GameObject FindButtonGroupGObj () {
		var mcs = GetComponentsInChildren<GAFMovieClip> ();
		foreach (var mc in mcs) {
			// Elige el clip del grupo de items y no del backgorund (p.e. si el grupo es llamado "upgrade".
			if (mc.name.Contains("_clip")) {
				return mc.gameObject;
			}
		}

		return null;
	}

	/// <summary>
	/// The button's id becomes its number. Each icon clip inside it named mcInsideButtonName +
	/// "_clip" shows a sequence named after that number when one exists, and otherwise stops on the
	/// frame with that number.
	/// </summary>
	void UpdateButtonIdAndIconFrameToMatchIconNumber (UIButton uiBtn) {
		int btnNumber = GetButtonNumber(uiBtn);
		uiBtn.setId(btnNumber.ToString());

		var mcs = uiBtn.GetComponentsInChildren<GAFMovieClip> ();
		foreach (var mc in mcs) {
			// Chequea si es el movie clip del icono del boton (p.e. : upbutton_mc)
			if (mc.name.Contains(mcInsideButtonName + "_clip")) {
				MovieClip mcInside = mc.gameObject.GetComponent<MovieClip> ();
				if (mcInside == null) {
					mcInside = mc.gameObject.AddComponent<MovieClip>();
				}
				iconos.Add(mc.gameObject);
				if(mcInside.hasSequence(btnNumber.ToString())){
					mcInside.setSequence(btnNumber+"", false, true);
				} else {
					mcInside.gotoAndStop((uint)btnNumber);
				}
			}
		}
	}
	#endregion

	#region Pages
	void InitializePages () {
		if(!scrollable){
			// Leftover buttons make a last, partly filled page. A buttonsPerPage of 0 throws here.
			pages = Mathf.CeilToInt((float)groupItemButtons.Count / buttonsPerPage);
		}
	}
	#endregion

	#region Initialize navigation buttons
	/// <summary>
	/// Collects every child GAFObject whose name contains "_mask" into masks.
	/// </summary>
	public void getGafMasks(){
		var mcs = GetComponentsInChildren<GAFObject> ();
		foreach (var mc in mcs) {
			// Chequea si es uno para enmascarar
			if (mc.name.Contains("_mask")) {
				masks.Add(mc.gameObject);
			}
		}
	}

	/// <summary>
	/// Deactivating and reactivating the object makes Unity run OnDisable and OnEnable on it and
	/// its active children.
	/// </summary>
	public void refreshGafMasks(){
		gameObject.SetActive(false);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// A clip counts as an item button only if its name contains both buttonsName + "_" and
	/// "_clip". Sorting by parent-name number makes list index i hold button number i + 1, which
	/// the paging arithmetic assumes.
	/// </summary>
	void FindAndInitializeGroupItemButtons () {
		groupItemButtons = new List<UIButton> ();

		var mcs = buttonGroupGObj.GetComponentsInChildren<GAFMovieClip> ();
		foreach (var mc in mcs) {
			// Chequea si es el movie clip del icono del boton (p.e. : upbutton_mc)
			if (mc.name.Contains(buttonsName + "_") && mc.name.Contains("_clip")) {
				AddAndInitializeItemGroupButton(mc.gameObject);
			}
		}
		
		groupItemButtons.Sort(
			(a, b) => {
				return GetButtonNumber(a).CompareTo(GetButtonNumber(b));
			}
		);
	}

	/// <summary>
	/// Any clip under the group whose name contains "prev" or "next" becomes a navigation button,
	/// starting on a looping "idle" sequence.
	/// </summary>
	void FindAndInitializeNavigationButtons () {
		navigationButtons = new List<UIButton> ();

		var mcs = buttonGroupGObj.GetComponentsInChildren<GAFMovieClip> ();
		foreach (var mc in mcs) {
			if (mc.name.Contains("prev") || mc.name.Contains("next")) {
				MovieClip uiMc = mc.gameObject.GetComponent<MovieClip> ();
				if (uiMc == null) {
					uiMc = mc.gameObject.AddComponent<MovieClip>();
				}
				UIButton uiBtn = mc.gameObject.GetComponent<UIButton> ();
				if (uiBtn == null) {
					uiBtn = mc.gameObject.AddComponent<UIButton>();
				}

				uiBtn.playAutomatically = false;
				uiMc.setSequence ("idle", true, true);
				// The manager is placed on the clip's parent and named after it, so its click
				// later reports the parent's name.
				MCButtonManager mcbm = mc.transform.parent.gameObject.GetComponent<MCButtonManager> ();
				if(mcbm == null){
					mcbm = uiBtn.transform.parent.gameObject.AddComponent<MCButtonManager>();
				}
				mcbm.SetMovieClipName(mc.transform.parent.name);

				botonesNavegacion.Add(mc.gameObject);
				navigationButtons.Add(uiBtn);
			}
		}
	}

	/// <summary>
	/// Takes the text after the last underscore of the parent's name, e.g. "upgrade_3" gives 3. Any
	/// other suffix makes int.Parse throw.
	/// </summary>
	int GetButtonNumber (UIButton uiBtn) {
		return int.Parse(uiBtn.transform.parent.name.Substring(uiBtn.transform.parent.name.LastIndexOf("_") + 1));
	}

	void setButtons(){
	}
	#endregion

	public void setListenersBotones () {
		if(scrollable){
			foreach (UIButton uiBtn in groupItemButtons) {
				uiBtn.AddOnClickCallback (OnButtonScrollClick);
			}
		}
	}

	/// <summary>
	/// Converts the one-based number to a list index; 0 or a number past the end selects nothing.
	/// </summary>
	public void setSelectedButton () {
		if (nroButtonSelected > 0 && nroButtonSelected - 1 < groupItemButtons.Count) {
			groupItemButtons [nroButtonSelected - 1].Selected = true;
		}
	}

	/// <summary>
	/// Moves each icon forward by nroTab * 4 frames from wherever it is now, e.g. from frame 3 with
	/// nroTab 2 to frame 11. Repeated calls add up.
	/// </summary>
	public void setIconFrame (int nroTab) {
		foreach (GameObject iconGobj in iconos) {
			MovieClip icono_mc = iconGobj.GetComponent<MovieClip>();
			icono_mc.gotoAndStop(icono_mc.currentFrame() + ((uint)(nroTab * 4)));
		}
	}


	#region Pages
	/// <summary>
	/// Leaves only the current page's slice active, e.g. page 2 with 4 per page keeps indexes 4 to
	/// 7 and hides all others.
	/// </summary>
	void desactivarButtons () {
		int ini = (currentPage-1) * buttonsPerPage;
		int fin = ini + buttonsPerPage;
		for (int i = 0; i < groupItemButtons.Count; i++) {
			if(i>=ini && i<fin){
				groupItemButtons[i].gameObject.SetActive(true);
			} else {
				groupItemButtons[i].gameObject.SetActive(false);
			}
		}
	}

	public void deselectButton () {
		if (nroButtonSelected > 0) {
			groupItemButtons [nroButtonSelected - 1].Selected = false;
		}
	}
	#endregion

	#region Navigation buttons
	public ArrayList getBotonesNavegacionFromShop(){
		return botonesNavegacion;
	}
	
	/// <summary>
	/// A listener is added only when the manager's OnClick is still null, so repeated calls don't
	/// stack handlers. With no navigation buttons, the method returns before the prev lock below.
	/// </summary>
	void setListenersBotonesNavegacion()
	{
		if(botonesNavegacion.Count == 0){
			return;
		}
		for (int i = 0; i < botonesNavegacion.Count; i++) {
			GameObject go = (GameObject)botonesNavegacion[i];
			string goName = go.name;
			if(goName.Contains("prev")){
				prevPageBtn = go;
			} else if(goName.Contains("next")){
				nextPageBtn = go;
			}
			if(go.transform.parent.GetComponent<MCButtonManager>() != null){
				MCButtonManager mcBtnMgr = go.transform.parent.GetComponent<MCButtonManager>();
				if(mcBtnMgr.OnClick == null){
					mcBtnMgr.createOnClick();
					// The name passed is the parent's name, so that name must contain "prev" for
					// backward paging; any other name pages forward.
					mcBtnMgr.OnClick.AddListener(() => BotonNavegacionClick(mcBtnMgr.transform.name));
				}
			}
		}
		// The group starts on page 1, so prev starts locked.
		prevPageBtn.GetComponent<GAFMovieClip>().setSequence ("locked", false);
	}
	
	/// <summary>
	/// On page 1, if prev is playing "out", FixedUpdate is told to lock it once that ends; on other
	/// pages a locked prev goes back to a looping "idle". On the last page, FixedUpdate is always
	/// told to lock next once its "out" completes. Elsewhere a locked next is unlocked.
	/// </summary>
	void CheckNroPage () {
		if (currentPage == 1) {
			if(prevPageBtn.GetComponent<MovieClip>().CurrentSequence == "out"){
				checkPrevStateEnd = true;
			}
		} else {
			if(prevPageBtn.GetComponent<MovieClip>().CurrentSequence == "locked"){
				prevPageBtn.GetComponent<GAFMovieClip>().setSequence("idle", true);
			}
		}
		
		if (currentPage == pages) {
			checkNextStateEnd = true;
		} else {
			if(nextPageBtn.GetComponent<MovieClip>().CurrentSequence == "locked"){
				nextPageBtn.GetComponent<GAFMovieClip>().setSequence("idle", true);
			}
		}
		setTextfield();
	}

	/// <summary>
	/// Jumps straight to targetPage without a transition. Both pages' buttons are activated,
	/// currentPage becomes targetPage, the matching "page_n" is shown if present, and
	/// desactivarButtons leaves only the target slice visible.
	/// </summary>
	public void goToPage(int targetPage) {
		print ("currentPage: " + currentPage + "; targetPage: " + targetPage);
		activarBotones (currentPage, targetPage);

		int paso = targetPage - currentPage;
		currentPage += paso;

		bgMC = buttonGroupGObj.GetComponentInChildren<MovieClip> ();
		if (bgMC != null && bgMC.hasSequence("page_" + currentPage)) {
			bgMC.setSequence("page_" + currentPage, false, true);
		}

		CheckNroPage();
		desactivarButtons();
	}
	
	/// <summary>
	/// showTransitions runs before currentPage changes because it needs the old page. Clicks on the
	/// first or last page only refresh the button states.
	/// </summary>
	public void BotonNavegacionClick (string nombre) {
		if (nombre.Contains ("prev")) {
			if (currentPage > 1) {
				showTransitions(currentPage, currentPage - 1);
				currentPage--;
			}
		} else {
			if (currentPage < pages) {
				showTransitions(currentPage, currentPage + 1);
				currentPage++;
			}
		}
		CheckNroPage();
	}

	/// <summary>
	/// Going from page 1 to 2 looks for "transition_1_2".
	/// </summary>
	void showTransitions (int current, int target) {
		string transition_name = "transition_" + current + "_" + target;

		activarBotones (current, target);
		
		sequenceTarget = "page_" + target;
		currentTransition = transition_name;
		
		bgMC = buttonGroupGObj.GetComponent<MovieClip> ();
		if(bgMC.hasSequence(transition_name)){
			bgMC.setSequence(transition_name, false, true);
			// Buttons of both pages stay active until FixedUpdate sees the transition end; without
			// a transition the target page shows at once and the current page's buttons hide.
			transitionEnd = true;
		}else{
			bgMC.setSequence(sequenceTarget, false, true);
			// Hides the slice of the page being left, e.g. leaving page 1 with 4 per page hides
			// indexes 0 to 3, capped at the list length.
			for (int i = buttonsPerPage * (current - 1); i < buttonsPerPage * current && i < groupItemButtons.Count; i++) {
				groupItemButtons[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Activates every button from the lower page's start to the higher page's end, so both pages
	/// show during the transition. For example, 1 to 2 with 4 per page covers indexes 0 to 7, and 3
	/// to 2 covers 4 to 11.
	/// </summary>
	void activarBotones (int current, int target) {
		int ini = 0;
		int fin = 0;
		if (current < target) {
			ini = buttonsPerPage * (current - 1);
			fin = buttonsPerPage * target;
		} else {
			ini = buttonsPerPage * (target - 1);
			fin = buttonsPerPage * current;
		}
		
		for (int i = ini; i < fin && i < groupItemButtons.Count; i++) {
			groupItemButtons[i].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Polls each physics step. The prev and next flags wait until that button's "out" sequence has
	/// completed before switching it to "locked".
	/// </summary>
	void FixedUpdate () {
		if (checkPrevStateEnd) {
			if(prevPageBtn.GetComponent<MovieClip>().isCurrentSequenceComplete){
				if(prevPageBtn.GetComponent<MovieClip>().CurrentSequence == "out"){
					prevPageBtn.GetComponent<GAFMovieClip>().setSequence("locked", false);
					CheckNroPage();
					checkPrevStateEnd = false;
				}
			}
		}
		
		if (checkNextStateEnd) {
			if(nextPageBtn.GetComponent<MovieClip>().isCurrentSequenceComplete){
				if(nextPageBtn.GetComponent<MovieClip>().CurrentSequence == "out"){
					nextPageBtn.GetComponent<GAFMovieClip>().setSequence("locked", false);
					CheckNroPage();
					checkNextStateEnd = false;
				}
			}
		}
		
		// The transition counts as finished only while bgMC is still on the transition that
		// showTransitions started.
		if (transitionEnd && bgMC.CurrentSequence == currentTransition && bgMC.isCurrentSequenceComplete) {
			bgMC.setSequence(sequenceTarget, false, true);
			transitionEnd = false;
			desactivarButtons ();
		}
	}
	#endregion

	/// <summary>
	/// Locks buttons by one-based inclusive number, e.g. "3,7" locks indexes 2 to 6 and "5" locks
	/// index 4 only; a reversed range locks nothing.
	/// </summary>
	void setLockedButtons () {
		if (cantBotonesLocked != string.Empty && cantBotonesLocked != "0") {
			int ini = getInitAndEnd(cantBotonesLocked, 0);
			int fin = 0;
			if(ini != -1){
				fin = getInitAndEnd(cantBotonesLocked, 1);
			}else{
				ini = int.Parse(cantBotonesLocked);
				fin = ini;
			}
			if(fin >= ini){
				for (int i = ini - 1; i < fin; i++) {
					UIButton b = groupItemButtons [i];
					b.playAutomatically = false;
					b.hasSelectState = true;
					b.MC.DontPlayAutomatically ();
					b.Locked = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the same number format as setLockedButtons but puts buttons into "notenoughmoney_idle"
	/// instead of locking them.
	/// </summary>
	void setNoMoneyButtons () {
		if (cantBotonesNotEnoughMoney != string.Empty && cantBotonesNotEnoughMoney != "0") {
			int ini = getInitAndEnd(cantBotonesNotEnoughMoney, 0);
			int fin = 0;
			if(ini != -1){
				fin = getInitAndEnd(cantBotonesNotEnoughMoney, 1);
			}else{
				ini = int.Parse(cantBotonesNotEnoughMoney);
				fin = ini;
			}
			if(fin >= ini){
				for (int i = ini - 1; i < fin; i++) {
					UIButton b = groupItemButtons [i];
					b.playAutomatically = false;
					b.hasSelectState = true;
					b.MC.DontPlayAutomatically ();
					b.MC.setSequence ("notenoughmoney_idle", false, true);
				}
			}
		}
	}

	/// <summary>
	/// Parses "first,last": nro 0 gives the part before the first comma and any other nro gives the
	/// rest, so "3,7" yields 3 or 7. Without a comma it returns -1.
	/// </summary>
	int getInitAndEnd (string nroString, int nro) {
		int separador = nroString.IndexOf (',');
		if (separador != -1) {
			if (nro == 0) {
				return int.Parse (nroString.Substring (0, separador));
			} else {
				return int.Parse (nroString.Substring (separador + 1, nroString.Length - 1 - separador));
			}
		}
		return -1;
	}

	public void setScrollRect(ScrollRect scrollRect){
		this.scrollRect = scrollRect;
	}

	public void setMyEventTrigger(EventTrigger myEventTrigger){
		this.myEventTrigger = myEventTrigger;
	}

	/// <summary>
	/// The selection moves only to a different button whose current sequence is neither
	/// "notenoughmoney" nor "locked"; the old one is deselected first. OnSelected fires in every
	/// case.
	/// </summary>
	void OnButtonClicked (UIButton clickedButton) {
		int id = int.Parse (clickedButton.Id);
		if (id != nroButtonSelected && !clickedButton.returnSequence().Contains("notenoughmoney") && !clickedButton.returnSequence().Contains("locked")) {
			deselectButton ();
			nroButtonSelected = id;
		}

		// Call back to hack or shop
		if (OnSelected != null) {
			OnSelected.Invoke(this, clickedButton);
		}
	}

	void OnButtonScrollClick(UIButton clickedButton) {
		int id = int.Parse (clickedButton.Id);

		// Call back to shop
		if (OnSelected != null) {
			OnSelected.Invoke(this, clickedButton);
		}
	}

	public void AddOnSelectedCallback (UnityAction<UIButtonGroup, UIButton> call) {
		if (OnSelected == null) {
			OnSelected = new OnSelectedEvent();
		}
		OnSelected.AddListener(call);
	}

	/// <summary>
	/// E.g. button 5 with 4 per page gives ceil(1.25) = 2; no selection gives 0.
	/// </summary>
	public float selectedPage(){
		return Mathf.Ceil ((float)nroButtonSelected / buttonsPerPage);
	}

	/// <summary>
	/// Reuses an existing MovieClip or UIButtonGroup on the object, adding each only when it is
	/// missing.
	/// </summary>
	public static UIButtonGroup Create(GameObject baseGObj) {
		var mc = baseGObj.GetComponent<MovieClip>();
		if (mc == null) {
			mc = baseGObj.AddComponent<MovieClip>();
		}
		UIButtonGroup uiBtnGroup = baseGObj.GetComponent<UIButtonGroup> ();
		if (uiBtnGroup == null) {
			uiBtnGroup = baseGObj.AddComponent<UIButtonGroup>();
		}
		return uiBtnGroup;
	}

	[System.Serializable]
	public class OnSelectedEvent : UnityEvent<UIButtonGroup, UIButton> { }
}
