/*
 * Runs one launch-and-climb level in Unity. Start restores progress from PlayerPrefs, pushes
 * purchased skills into the MelonController2D on playerMelon, lays out the UI and spawns a fixed
 * obstacle field. Each frame, Update handles a held reset, the altitude zone with its star
 * effects, and distance culling of obstacles, and LateUpdate then refreshes the height readout.
 * Skill purchases and dialogs run in two steps: showConfirm stores an action key in confirm_what,
 * and confirmYes later dispatches on it. Online scores use coroutines that send hashed query
 * strings and parse delimited replies into ten text rows, while reset() rebuilds the playfield in
 * place without reloading the scene.
 */
using System;
using System.Net;
using UnityEngine;
using System.IO;
using System.Collections;

[System.Serializable]
public class GameManager : MonoBehaviour {
    //GameObjects
    private string variant;                 //used for halloween edition
    public GameObject playerMelon;          //melon player
    public GameObject resetNotice;
    public GameObject movingStarsDown;
    public GameObject movingStarsUp;
    public GameObject powerBar;
    public GameObject lifeBar;
    public GameObject limitLeft;
    public GameObject limitRight;
    public GameObject tutorGroup;
    public GameObject newRecordText;
    /// <summary>
    /// Both icon arrays are indexed 0 to 8 in step with skills_active, so each needs at least nine
    /// entries. fixGui puts the two icons of a pair in the same spot, and setSkillIcons shows one
    /// of them.
    /// </summary>
    public GameObject[] skillIcons;
    public GameObject[] skillIcons_off;
    public GameObject UICam;
    public GameObject endScreen;
    public GameObject confirm;
    public GameObject scores;
    /// <summary>
    /// Holds the instance made by showAds. hideScoresScreen, hideSkillScreen and reset destroy it.
    /// </summary>
    public GameObject ads;
    public GameObject resetButton;
    public GameObject skillScreen;
    //Status
    public bool [] skills_unlocked;
    /// <summary>
    /// Nine slots each. An unlocked skill may be bought, and an active skill has been bought and is
    /// applied by setSkills. Only the active flags are written to "saved_skills", so after a load
    /// every saved skill is both unlocked and active.
    /// </summary>
    public bool [] skills_active;
    public bool resetting;
    /// <summary>
    /// Time.time when startResetting began. holdReset measures elapsed time from it against
    /// reset_time.
    /// </summary>
    public float reset_check;
    public float reset_bar_scale;
    //death zone
    public GameObject failZone;
    //level design

    public int max_width;
    /// <summary>
    /// Obstacle counts. Clouds are split into max_clouds - 10 background ones and 10 foreground
    /// ones, which makes 35 clouds in total.
    /// </summary>
    int max_clouds = 35;
    int max_birds = 20;
    int max_satellites = 15;
    int max_asteroids = 60;
    float deg_count;
    float deg_adv;
    int flip_count;
    //display values
    public float total_best_height = 0;
    public string total_best_height_text = "00000000.00m";
    public float current_best_height = 0;
    public string current_best_height_text = "00000000.00m";
    public int medal_count = 0;
    public bool moon_landed;
    public bool new_record;
    //store values
    public string stored_height_text = "00000000.00m";
    public float stored_height = 0;
    /// <summary>
    /// The def_ values are the baseline stats. restart copies them into the working fields below
    /// and pushes them to the controller.
    /// </summary>
    public int def_rotate_speed = 80;
    public int def_linear_speed = 3;
    public int def_sp_rotate_speed = 70;
    public int def_sp_linear_speed = 8;
    public int def_jump_scale = 16;
    public float def_reset_time = 0.4f;
    public int def_health = 100;
    public int def_max_health = 100;
    public int def_hardness = 5;
    public int def_sp_hardness = 7;
    public float def_sp_gravity = 0.05f;
    public bool def_radar_sense = false;
    public bool def_space_suit = false;
    public bool def_tele_dash = false;
    public int def_dash_distance = 5;
    /// <summary>
    /// Working stats. setSkills raises them for active skills and copies most of them into matching
    /// MelonController2D fields.
    /// </summary>
    public int rotate_speed = 80;
    public int linear_speed = 3;
    public int sp_rotate_speed = 70;
    public int sp_linear_speed = 8;
    public int jump_scale = 16;
    public float reset_time = 0.4f;
    public int health = 100;
    public int max_health = 100;
    public int hardness = 5;
    public int sp_hardness = 7;
    public float sp_gravity = 0.05f;
    public bool radar_sense = false;   
    public bool space_suit = false;
    public bool tele_dash = false;
    public int dash_distance = 5;
    //save values
    public float saved_height;
    public string saved_height_text;
    public int saved_medal_count;
    public string saved_skills;
    //manage scores
    string secretKey = "YOUR_SECRET_KEY"; // Edit this value to make it a little harder for crackers to mess with your server
    string addScoreUrl = "http://scores.example/Melon/savescore.php?"; // be sure to add a ? to your url
    string highscoreUrl = "http://scores.example/Melon/getscores.php?";
    /// <summary>
    /// The reply from this endpoint is read as "startRank|name:height;name:height;..." by
    /// getPersonalScore.
    /// </summary>
    string personalscoreUrl = "http://scores.example/Melon/getscoresp.php?";
    /// <summary>
    /// Filled by the OnGUI text field, capped at 18 characters. A non-empty value makes
    /// toggleScores switch to the personal ranking instead of asking for a name.
    /// </summary>
    string submitName = string.Empty;
    /// <summary>
    /// True while the scores screen shows the top list. The ShowScores button sprite follows this
    /// state ("find" versus "showtop").
    /// </summary>
    bool showingTop=true;
    /// <summary>
    /// Action key saved by showConfirm and read by the parameterless confirmYes when the player
    /// accepts.
    /// </summary>
    string confirm_what;
    // flags
    uint current_zone;
    uint prev_zone;
    //obstacles
    GameObject[] obstacle_list;
    uint obstacle_count;
    //check internet
    bool is_connected;
    //Sound Manager
    AudioSource audio_source;
    //
    float limit_pos_y;
    //Init
    public Vector3 melon_pos;
    public Vector3 bar_pos;

    /// <summary>
    /// The frame rate is capped before anything else runs. The connection probe only sets
    /// is_connected, so until it finishes every online feature acts as offline.
    /// </summary>
    public void Awake(){
        Application.targetFrameRate = 60;
		// The connection check runs off the main thread, so a slow network cannot hold up the start.
		System.Threading.ThreadPool.QueueUserWorkItem(delegate {
			// GetHtmlFromUri returns an empty string on any exception or non-2xx status. Otherwise
			// it returns the first 80 characters of the body.
			string htmlTest=GetHtmlFromUri("http://google.com");
			if (htmlTest == string.Empty) { 
				is_connected=false;
			} else {
				// The marker must appear within those 80 characters. Any other reply, such as a
				// different page served instead, counts as offline.
				if (htmlTest.Contains ("schema.org/WebPage")) {
					is_connected = true;
				} else {
							is_connected = false;
				}
			}
		});
    }

    // Use this for initialization
    public void Start(){
        // Picks the alternate asset suffix based on today's month and day. It is evaluated once
        // per Start, before any asset is loaded.
        variant="";
        if (System.DateTime.Today.Month == 10){
            variant = "_hallo";
        }
        if (System.DateTime.Today.Month == 11 && System.DateTime.Today.Day < 2){
            variant = "_hallo";
        }
        melon_pos = GameObject.Find("Melon").transform.position;
        bar_pos = GameObject.Find("Bar").transform.position;
        // GetFloat returns 0 for a missing key, so on a first run the default record values are
        // kept.
        if(PlayerPrefs.GetFloat("saved_height") > 0){
            stored_height = PlayerPrefs.GetFloat("saved_height");
            total_best_height = stored_height;
        }
        // GetString returns an empty string for a missing key, which leaves the "00000000.00m"
        // default in place.
        if(PlayerPrefs.GetString("saved_height_text") != string.Empty){
            stored_height_text = PlayerPrefs.GetString("saved_height_text");
            total_best_height_text = stored_height_text;
        }
        if(PlayerPrefs.GetInt("saved_medal_count") > 0){
            medal_count = PlayerPrefs.GetInt("saved_medal_count");
        }
        // The saved moon landing is copied to the controller, because unlockSkills reads the
        // controller's flag to unlock skill 2.
        if(PlayerPrefs.GetInt("saved_moon_landed") > 0){
			moon_landed = true;
			((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).moon_landed = moon_landed;
        }
        // Both arrays start all false. The stored string is expected to hold at least nine
        // comma-separated "0" or "1" values, and only "1" turns a slot on.
        skills_active = new bool [9];
        skills_unlocked = new bool [9];
        if(PlayerPrefs.GetString("saved_skills") != string.Empty){
            // ","[0] is the comma character, passed as Split's separator.
            string[] val_skills = PlayerPrefs.GetString("saved_skills").Split(","[0]);
            for(uint i = 0; i < 9;i ++){
                if(val_skills[i]=="1"){
                    skills_active[i] = true;
                    skills_unlocked[i] = true;
                }
            }
		}
		
		// Must run after the skill flags are loaded and before fixGui, because fixGui ends with
		// setSkillIcons, which reads skills_active.
		setSkills();
		// An active skill 2 swaps the melon to the space sprite. reset repeats the same choice.
		if(skills_active [2]) {
			((SpriteRenderer)(playerMelon.GetComponent (typeof(SpriteRenderer)))).sprite=(Sprite)Resources.Load("Textures/melon_space" + variant, typeof(Sprite));
		} else {
			((SpriteRenderer) (playerMelon.GetComponent (typeof(SpriteRenderer)))).sprite = (Sprite)Resources.Load ("Textures/melon" + variant, typeof(Sprite));
		}
        //init UI
        fixGui();
        //init obstacles
        createObstacles();
        //default
        GlobalManager.screen_capture_mode = "score";
        // Requires a "SoundManager" object with an AudioSource in the scene.
        audio_source=(AudioSource)GameObject.Find ("SoundManager").GetComponent(typeof(AudioSource));
    }

    public void OnGUI(){
        // The name field is drawn only while the confirm dialog shows its "Type" variant. The
        // 18-character cap matches the truncation in postScore and getPersonalScore.
        if(confirm.activeSelf && confirm.transform.Find("Type").gameObject.activeSelf){
            submitName = GUI.TextField (new Rect (Screen.width / 2 - 100, Screen.height / 2 - 50, 200, 30), submitName, 18);
        }
    }

    public void Update(){
        // Runs in this order each frame: the reset timer, then the zone and star effects, then
        // obstacle culling.
        holdReset();
        checkZone();
        manageObstacles();
    }

    public void startResetting(){
        // Repeat calls while a reset is pending are ignored, so holding the button does not
        // restart the timer.
        if(!resetting){
            resetting = true;
            resetNotice.SetActive(true);
            reset_check = Time.time;
        }
    }

    public void holdReset(){
        if(resetting){
            // Progress fraction for the reset bar. For example, with reset_time 0.4 and 0.2 s
            // elapsed it gives 0.5. It passes 1 on the frame the reset fires.
            reset_bar_scale = (Time.time - reset_check) / reset_time;
            if(Time.time - reset_check > reset_time){
                // reset also clears resetting. Clearing it here as well keeps the flag false after
                // the notice is hidden.
                reset();
                resetNotice.SetActive(false);
                resetting = false;
            }
        }
    }

    public void showAds(){
        // Loads the ad prefab from Resources and keeps only the newest instance in ads.
        ads = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/AdMobPlugin", typeof(GameObject)));
    }

    /// <summary>
    /// Opens the scores screen in top-list mode with empty rows. It does not start a download
    /// itself.
    /// </summary>
    public void showScoresScreen(){
        showingTop = true;
        scores.SetActive(true);
        ((SpriteRenderer)scores.transform.Find("ShowScores").gameObject.GetComponent(typeof(SpriteRenderer))).sprite = (Sprite)Resources.Load("Textures/find", typeof(Sprite));
        cleanScoreTexts();
    }

    public void hideScoresScreen(){
        scores.SetActive(false);
        Destroy(ads);
    }

    public void cleanScoreTexts(){
        // Rows are named Line_1 to Line_10 under scores, and each needs Name and Height TextMesh
        // children.
        for (uint i = 1; i < 11; i ++){
            ((TextMesh)scores.transform.Find("Line_" + i).Find("Name").gameObject.GetComponent(typeof(TextMesh))).text = string.Empty;
            ((TextMesh)scores.transform.Find("Line_" + i).Find("Height").gameObject.GetComponent(typeof(TextMesh))).text = string.Empty;
        }
    }

    /// <summary>
    /// In top-list mode, a known name switches to the personal ranking. Without a name it opens the
    /// name dialog when online, or an explanation when offline. In personal mode it goes back to
    /// the top list.
    /// </summary>
    public void toggleScores(){
        if(showingTop){
            if(submitName != string.Empty){
                showingTop = false;
                ((SpriteRenderer)scores.transform.Find("ShowScores").gameObject.GetComponent(typeof(SpriteRenderer))).sprite = (Sprite)Resources.Load("Textures/showtop", typeof(Sprite));
                cleanScoreTexts();
                StartCoroutine(getPersonalScore());
            }else{
                if(is_connected){
                    // The "SubmitScore" action makes confirmYes post the saved record under the
                    // typed name.
                    showConfirm("Type", "Enter your name to post score", string.Empty, "SubmitScore");
                }else{
                    showConfirm("Ok", "Whoops!", "You need a working connection\nto post your scores online.\nDon't worry, try again later.", "JustClose");
                }
            }
        }else{
            showingTop = true;
            ((SpriteRenderer)scores.transform.Find("ShowScores").gameObject.GetComponent(typeof(SpriteRenderer))).sprite = (Sprite)Resources.Load("Textures/find", typeof(Sprite));
            cleanScoreTexts();
            StartCoroutine(getScores());
        }
    }

    /// <summary>
    /// Example reply "5|a:10m;b:8m;". Splitting on '|' gives "5" and "a:10m;b:8m;". Splitting the
    /// second part on ';' gives three items, the last one empty, so size is 2. The rows then read
    /// "#5. a 10m" and "#6. b 8m".
    /// </summary>
    public IEnumerator getPersonalScore(){
        if (GameObject.Find("ScoresResults")) {
            ((TextMesh)GameObject.Find("ScoresResults").GetComponent (typeof(TextMesh))).text = "Loading Scores...";
        }

        if (is_connected) {
            string changed_name=submitName;
            // Trimmed and cleaned with the same steps as postScore, so the name sent for lookup
            // equals the one posted.
            if(changed_name.Length > 18){
                changed_name = changed_name.Substring(0,18);
            }
            // These three characters are the reply delimiters, so they are replaced to keep a name
            // from splitting the parsed fields.
            changed_name = changed_name.Replace("|","_");
            changed_name = changed_name.Replace(":","_");
            changed_name = changed_name.Replace(";","_");
            // Unlike postScore, this hash covers only the key and the device identifier, since no
            // score is sent.
            string hash = GlobalManager.Md5Sum(secretKey + SystemInfo.deviceUniqueIdentifier);
            // Send a highscore request to the php script
            string highscore_url = personalscoreUrl + "name=" + WWW.EscapeURL (changed_name) + "&hash=" + hash + "&uid=" + SystemInfo.deviceUniqueIdentifier;
		
            WWW hs_post = new WWW (highscore_url);
            yield return hs_post; // Wait until the download is done
            // On a request error the status text stays at "Loading Scores..." and no rows are
            // filled.
            if (string.IsNullOrEmpty (hs_post.error)) {
                if (GameObject.Find ("ScoresResults")) {
                    ((TextMesh)GameObject.Find ("ScoresResults").GetComponent (typeof(TextMesh))).text = "";
                    string[] full_scores_list = hs_post.text.Split ("|" [0]);
                    int from;
                    // The first field must parse as an integer start rank. Otherwise the rows stay
                    // blank.
                    if (full_scores_list.Length > 1 && int.TryParse(full_scores_list[0], out from)) {
                        string[] score_lines = full_scores_list [1].Split (";" [0]);
                        // Split always returns at least one element, so the subtraction cannot
                        // wrap. It drops the empty item after the final ';', and the cap keeps the
                        // count within the ten rows.
                        uint size = (uint)score_lines.Length - 1; 
                        if (size > 10) {
                            size = 10;
                        }
                        for (uint i = 0; i < size; i++) {
                            string[] partial = score_lines [i].Split (":" [0]);
                            // Entries without a ':' are skipped, which leaves their row empty.
                            if (partial.Length < 2) {
                                continue;
                            }
                            ((TextMesh)scores.transform.Find ("Line_" + (i + 1)).Find ("Name").gameObject.GetComponent (typeof(TextMesh))).text = "#" + (i + from) + ". " + partial [0];
                            ((TextMesh)scores.transform.Find ("Line_" + (i + 1)).Find ("Height").gameObject.GetComponent (typeof(TextMesh))).text = partial [1];
                        }
                    }
                }
            }
        } else {
            ((TextMesh)GameObject.Find("ScoresResults").GetComponent (typeof(TextMesh))).text = "It seems there is a problem\nwith your Internet connection.\n\nThat must mean you are THE BEST!\n...for now.";
        }
    }

    /// <summary>
    /// Posts a score with a hash over the height, its text, the key and the device identifier. Only
    /// on success does it switch to the personal view and fetch it. On failure the screen is left
    /// unchanged.
    /// </summary>
    public IEnumerator postScore(string name, float height, string height_txt){
        if(name.Length > 18){
            name = name.Substring(0,18);
        }
        name = name.Replace("|","_");
        name = name.Replace(":","_");
        name = name.Replace(";","_");
        // The float is converted to text the same way here and in the URL, so the server sees the
        // same height string that was hashed.
        string hash = GlobalManager.Md5Sum(height + height_txt + secretKey + SystemInfo.deviceUniqueIdentifier);
        
        // Send a highscore request to the php script
		string highscore_url = addScoreUrl + "name=" + WWW.EscapeURL(name) + "&height=" + height + "&height_txt="+ height_txt+ "&hash=" + hash+ "&uid="+SystemInfo.deviceUniqueIdentifier;
       
		WWW hs_post = new WWW(highscore_url);
        yield return hs_post; // Wait until the download is done
        if (string.IsNullOrEmpty (hs_post.error)) {
            showingTop = false;
            ((SpriteRenderer)scores.transform.Find ("ShowScores").gameObject.GetComponent (typeof(SpriteRenderer))).sprite = (Sprite)Resources.Load ("Textures/showtop", typeof(Sprite));
            cleanScoreTexts ();
            StartCoroutine (getPersonalScore ());
        }
    }

    /// <summary>
    /// Expected reply: "name:height;name:height;...". The rows are numbered 1 to 10 in reply order.
    /// </summary>
    public IEnumerator getScores(){
        if (GameObject.Find ("ScoresResults")) {
            ((TextMesh)GameObject.Find ("ScoresResults").GetComponent (typeof(TextMesh))).text = "Loading Scores...";
        }
        if (is_connected) {
            string hash = GlobalManager.Md5Sum(secretKey + SystemInfo.deviceUniqueIdentifier);
            // Send a highscore request to the php script
            string highscore_url = highscoreUrl + "hash=" + hash+ "&uid="+SystemInfo.deviceUniqueIdentifier;
		
            WWW hs_post = new WWW (highscore_url);
            yield return hs_post; // Wait until the download is done
            if (string.IsNullOrEmpty (hs_post.error)) {
                if (GameObject.Find ("ScoresResults")) {
                    ((TextMesh)GameObject.Find ("ScoresResults").GetComponent (typeof(TextMesh))).text = "";
                    string[] score_lines = hs_post.text.Split (";" [0]);
                    // Same trailing-item handling as getPersonalScore. For example, "a:1;b:2;c:3;"
                    // gives 4 items and fills 3 rows.
                    uint size = (uint)score_lines.Length - 1; 
                    if (size > 10) {
                        size = 10;
                    }
                    for (uint i = 0; i < size; i++) {
                        string[] partial = score_lines [i].Split (":" [0]);
                        if (partial.Length < 2) {
                            continue;
                        }
                        ((TextMesh)scores.transform.Find ("Line_" + (i + 1)).Find ("Name").gameObject.GetComponent (typeof(TextMesh))).text = "#" + (i + 1) + ". " + partial [0];
                        ((TextMesh)scores.transform.Find ("Line_" + (i + 1)).Find ("Height").gameObject.GetComponent (typeof(TextMesh))).text = partial [1];
                    }
                }
            }
        } else {
            ((TextMesh)GameObject.Find("ScoresResults").GetComponent (typeof(TextMesh))).text = "It seems there is a problem\nwith your Internet connection.\n\nThat must mean you are THE BEST!\n...for now.";
        }
    }

    /// <summary>
    /// Runs whatever action the most recent showConfirm stored.
    /// </summary>
    public void confirmYes(){
        confirmYes(confirm_what);
    }

    public void confirmYes(string what){
        switch(what){
            case "ResetProgress":
                resetProgress();
                break;
            // Skill prices are 3 medals for 0 to 2, 2 for 3 to 5 and 1 for 6 to 8, matching the
            // medal_count checks in selectSkill. saveScore runs before reset because reset zeroes
            // total_best_height and the controller's success flag, which saveScore reads. reset
            // then applies the new skill through setSkills.
            case "SelectSkill_0" :
                medal_count = medal_count - 3;
                skills_active[0] = true;
                hideSkillScreen();
                saveScore();
                reset();
                break;
            case "SelectSkill_1" :
                medal_count = medal_count - 3;
                skills_active[1] = true;
                hideSkillScreen();
                saveScore();
                reset();
                break;
            case "SelectSkill_2" :
                medal_count = medal_count - 3;
                skills_active[2] = true;
                hideSkillScreen();
                saveScore();
                reset();
                break;
            case "SelectSkill_3" :
                medal_count = medal_count - 2;
                skills_active[3] = true;
                hideSkillScreen();
                saveScore();
                reset();
                break;
            case "SelectSkill_4" :
                medal_count = medal_count - 2;
                skills_active[4] = true;
                hideSkillScreen();
                saveScore();
                reset();
                break;
            case "SelectSkill_5" :
                medal_count = medal_count - 2;
                skills_active[5] = true;
                hideSkillScreen();
                saveScore();
                reset();
                break;
            case "SelectSkill_6" :
                medal_count = medal_count - 1;
                skills_active[6] = true;
                hideSkillScreen();
                saveScore();
                reset();
                break;
            case "SelectSkill_7" :
                medal_count = medal_count - 1;
                skills_active[7] = true;
                hideSkillScreen();
                saveScore();
                reset();
                break;
            case "SelectSkill_8" :
                medal_count = medal_count - 1;
                skills_active[8] = true;
                hideSkillScreen();
                saveScore();
                reset();
                break;
            // Posts the stored record from PlayerPrefs, not the current run, then hides all three
            // dialog variants and the dialog itself.
            case "SubmitScore" :
                StartCoroutine(postScore(submitName, PlayerPrefs.GetFloat("saved_height", 0), PlayerPrefs.GetString("saved_height_text", "00000000.00m")));
                confirm.transform.Find("YesNo").gameObject.SetActive(false);
                confirm.transform.Find("Ok").gameObject.SetActive(false);
                confirm.transform.Find("Type").gameObject.SetActive(false);
                confirm.SetActive(false);
                break;
            case "JustClose" :
                confirm.transform.Find("YesNo").gameObject.SetActive(false);
                confirm.transform.Find("Ok").gameObject.SetActive(false);
                confirm.transform.Find("Type").gameObject.SetActive(false);
                confirm.SetActive(false);
                break;
            // Sets the GlobalManager static fields for the next load and shows its loading_group.
            // The "GloboMan" object must exist.
            case "BackToMenu" :
                GlobalManager.auto_skip_intro = true;
                GlobalManager.load_what = "intro";
                ((GlobalManager)GameObject.Find("GloboMan").GetComponent(typeof(GlobalManager))).loading_group.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// restart wipes stats and saved data. reset then rebuilds the playfield, and its setSkills
    /// call sees all-false skill flags, so the defaults stay.
    /// </summary>
    public void resetProgress(){
        restart();
        hideSkillScreen();
        reset();
    }

    /// <summary>
    /// type names a child of confirm ("YesNo", "Ok" or "Type"), and that child needs Title and
    /// Subtitle TextMesh objects. Other variants are not hidden here, so callers that close the
    /// dialog turn off all three.
    /// </summary>
    public void showConfirm(string type, string title, string subtitle, string action){
        confirm.SetActive(true);
        confirm.transform.Find(type).gameObject.SetActive(true);
        ((TextMesh)confirm.transform.Find(type).transform.Find("Title").gameObject.GetComponent(typeof(TextMesh))).text = title;
        ((TextMesh)confirm.transform.Find(type).transform.Find("Subtitle").gameObject.GetComponent(typeof(TextMesh))).text = subtitle;
        confirm_what = action;
    }

    /// <summary>
    /// Returns every stat to its def_ value, pushes the stats to the controller, clears skills and
    /// medals, and overwrites the saved record, moon, tutorial and skill keys. Save then flushes
    /// PlayerPrefs.
    /// </summary>
    public void restart(){
        rotate_speed = def_rotate_speed;
        linear_speed = def_linear_speed;
        sp_rotate_speed = def_sp_rotate_speed;
        sp_linear_speed = def_sp_linear_speed;
        jump_scale = def_jump_scale;
        reset_time = def_reset_time;
        health = def_health;
        max_health = def_max_health;
        hardness = def_hardness;
        sp_hardness = def_sp_hardness;
        sp_gravity = def_sp_gravity;
        radar_sense = def_radar_sense;
        space_suit = def_space_suit;
        moon_landed = false;
        tele_dash = def_tele_dash;
        dash_distance = def_dash_distance;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).jump_scale = jump_scale;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).space_linear_speed = sp_linear_speed;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).dash_distance = dash_distance;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).health = health;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).max_health = max_health;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).hardness = hardness;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).space_hardness = sp_hardness;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).space_gravity = sp_gravity;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).space_suit = space_suit;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).moon_landed = moon_landed;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).tele_dash = tele_dash;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).linear_speed = linear_speed;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).speed = rotate_speed;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).space_speed = sp_rotate_speed;
        // New arrays start all false, which locks and deactivates every skill.
        skills_unlocked = new bool [9];
        skills_active = new bool [9];
        medal_count = 0;
        total_best_height = 0;
        stored_height = 0;
        stored_height_text = "00000000.00m";
        PlayerPrefs.SetFloat("saved_height", stored_height);
        PlayerPrefs.SetString("saved_height_text", stored_height_text);
        PlayerPrefs.SetInt("saved_medal_count", medal_count);
        PlayerPrefs.SetInt("saved_moon_landed", 0);
        // A zero tutorial flag makes fixGui and reset show tutorGroup again.
        PlayerPrefs.SetInt("saved_tutor", 0);
        PlayerPrefs.SetString("saved_skills", "0,0,0,0,0,0,0,0,0");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Offers a purchase only for an unlocked, inactive skill whose price the player can pay. For
    /// example, with a saved height of 700 and 2 medals, skills 3 to 5 qualify (700 &gt; 600 and 2
    /// &gt; 1), while skills 0 and 1 need a height above 300000 and 3 medals.
    /// </summary>
    public void selectSkill(int id){
        if(skills_unlocked[id] && !skills_active[id]){
            // The saved best height is used, not the current run's height.
            float height = PlayerPrefs.GetFloat("saved_height");
            switch(id){
                case 0:
                    // Skill 0 also needs skill 3 to be active first.
                    if(skills_active[3]){
                        if(height > 300000 && medal_count > 2){
                            showConfirm("YesNo", "Unlock tele dash?", "Become one with the universe.\nBend space to your will.\nNow you can dash with no fear of damage.", "SelectSkill_0");
                        }else{
                            showConfirm("Ok", "You can't afford this yet", "Perform good jumps to earn more medals\nand beat the minimum height.", "JustClose");
                        }
                    }else{
                        showConfirm("Ok", "Not so fast!", "You need to unlock dash first.", "JustClose");
                    }
                    break;
                case 1:
                    if(height > 300000 && medal_count > 2){
                        showConfirm("YesNo", "Unlock hyper jump?", "...To boldly go where\nno melon has gone before.", "SelectSkill_1");
                    }else{
                        showConfirm("Ok", "You can't afford this yet", "Perform good jumps to earn more medals\nand beat the minimum height.", "JustClose");
                    }
                    break;
                case 2:
                    // For skill 2 this only shows an information dialog and offers no purchase.
                    showConfirm("Ok", "[Redacted]", "The [Redacted] is an official\npiece of [Redacted] originally\nused by [Redacted]. Handle with care.", "JustClose");
                    break;
                case 3:
                    if(height > 600 && medal_count > 1){
                        showConfirm("YesNo", "Unlock dash?", "Double tap to avoid collisions quickly\nbut be careful where you end up.", "SelectSkill_3");
                    }else{
                        showConfirm("Ok", "You can't afford this yet", "Perform good jumps to earn more medals\nand beat the minimum height.", "JustClose");
                    }
                    break;
                case 4:
                    if(height > 600 && medal_count > 1){
                        showConfirm("YesNo", "Unlock super jump?", "A giant leap for melonkind.", "SelectSkill_4");
                    }else{
                        showConfirm("Ok", "You can't afford this yet", "Perform good jumps to earn more medals\nand beat the minimum height.", "JustClose");
                    }
                    break;
                case 5:
                    if(height > 600 && medal_count > 1){
                        showConfirm("YesNo", "Unlock radar sense?", "A wise melon is always\naware of its surroundings.", "SelectSkill_5");
                    }else{
                        showConfirm("Ok", "You can't afford this yet", "Perform good jumps to earn more medals\nand beat the minimum height.", "JustClose");
                    }
                    break;
                case 6:
                    if(height > 5 && medal_count > 0){
                        showConfirm("YesNo", "Unlock agility +?", "Faster movement.\nQuicker reflexes.", "SelectSkill_6");
                    }else{
                        showConfirm("Ok", "You can't afford this yet", "Perform good jumps to earn more medals\nand beat the minimum height.", "JustClose");
                    }
                    break;
                case 7:
                    if(height > 5 && medal_count > 0){
                        showConfirm("YesNo", "Unlock jump +?", "It may sound silly but,\nthis will help you jump higher.", "SelectSkill_7");
                    }else{
                        showConfirm("Ok", "You can't afford this yet", "Perform good jumps to earn more medals\nand beat the minimum height.", "JustClose");
                    }
                    break;
                case 8:
                    if(height > 5 && medal_count > 0){
                        showConfirm("YesNo", "Unlock hard skin?", "It may not make you indestructible\nbut you will be able to withstand\nenough hits to make a difference.", "SelectSkill_8");
                    }else{
                        showConfirm("Ok", "You can't afford this yet", "Perform good jumps to earn more medals\nand beat the minimum height.", "JustClose");
                    }
                    break;
            }
        }else{
            // Reached when the skill is locked. Tapping an already active skill does nothing.
            if(!skills_active[id]){
                showConfirm("Ok", "You can't afford this yet", "Perform good jumps to earn more medals\nand beat the minimum height.", "JustClose");
            }
        }
    }

    public void showSkillScreen(){
        // The screen is activated first because checkSkills finds the "skill_N" objects with
        // GameObject.Find, which skips inactive objects.
        skillScreen.SetActive(true);
        checkSkills();
    }

    public void hideSkillScreen(){
        skillScreen.SetActive(false);
        Destroy(ads);
    }

    /// <summary>
    /// Only ever sets flags to true and never clears them. It uses the saved height and the current
    /// medal_count, and skill 2 depends solely on the controller's moon_landed.
    /// </summary>
    public void unlockSkills(){
        float height = PlayerPrefs.GetFloat("saved_height");
        for(int i = 0; i < 9;i ++){
            switch(i){
                case 0:
                    if(height > 300000 && medal_count > 2){
                        skills_unlocked[i] = true;
                    }
                    break;
                case 1:
                    if(height > 300000 && medal_count > 2){
                        skills_unlocked[i] = true;
                    }
                    break;
                case 2:
                    if(((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).moon_landed){
                        skills_unlocked[i] = true;
                    }
                    break;
                case 3:
                    if(height > 600 && medal_count > 1){
                        skills_unlocked[i] = true;
                    }
                    break;
                case 4:
                    if(height > 600 && medal_count > 1){
                        skills_unlocked[i] = true;
                    }
                    break;
                case 5:
                    if(height > 600 && medal_count > 1){
                        skills_unlocked[i] = true;
                    }
                    break;
                case 6:
                    // For an int, >= 1 is the same test as the > 0 used in selectSkill.
                    if(height > 5 && medal_count >= 1){
                        skills_unlocked[i] = true;
                    }
                    break;
                case 7:
                    if(height > 5 && medal_count >= 1){
                        skills_unlocked[i] = true;
                    }
                    break;
                case 8:
                    if(height > 5 && medal_count >= 1){
                        skills_unlocked[i] = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Each skill_N object gets sprite N from one of three sheets: skills_a when locked, skills_b
    /// when unlocked and skills_c when active. Each sheet must therefore hold at least nine sprites
    /// in skill order.
    /// </summary>
    public void checkSkills(){
        for(int i = 0; i < 9;i ++){
            if(!skills_unlocked[i]){
                Sprite[] locked_sprites = Resources.LoadAll<Sprite>("Textures/skills_a");
                ((SpriteRenderer)GameObject.Find("skill_" + i).GetComponent(typeof(SpriteRenderer))).sprite = locked_sprites[i];
            }else if(!skills_active[i]){
                Sprite[] unlocked_sprites = Resources.LoadAll<Sprite>("Textures/skills_b");
                ((SpriteRenderer)GameObject.Find("skill_" + i).GetComponent(typeof(SpriteRenderer))).sprite = unlocked_sprites[i];
            }else{
                Sprite[] active_sprites = Resources.LoadAll<Sprite>("Textures/skills_c");
                ((SpriteRenderer)GameObject.Find("skill_" + i).GetComponent(typeof(SpriteRenderer))).sprite = active_sprites[i];
            }
            // The medal and best-height labels are rewritten on every pass with the same values.
            skillScreen.transform.Find("MedalCount").gameObject.GetComponent<TextMesh>().text = "x " + medal_count;
            skillScreen.transform.Find("BestHeight").gameObject.GetComponent<TextMesh>().text = "Best: " + PlayerPrefs.GetString("saved_height_text");
        }
    }

    /// <summary>
    /// Only raises stats for active skills and never lowers them, so restart is the only path back
    /// to the defaults. Blocks run from 8 down to 0 and later ones overwrite earlier ones. With
    /// skills 7 and 4 both active, jump_scale becomes 58 and then 82, and skill 2's 400 health
    /// replaces skill 8's 200.
    /// </summary>
    public void setSkills(){
        if(skills_active[8]){
            hardness = 6;
            sp_hardness = 7;
            max_health = 200;
            health = 200;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).max_health = max_health;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).health = health;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).hardness = hardness;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).space_hardness = sp_hardness;
        }
        if(skills_active[7]){
            jump_scale = 58;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).jump_scale = jump_scale;
        }
        if(skills_active[6]){
            sp_linear_speed = 16;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).space_linear_speed = sp_linear_speed;
            linear_speed = 5;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).linear_speed = linear_speed;
            rotate_speed = 120;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).speed = rotate_speed;
            sp_rotate_speed = 80;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).space_speed = sp_rotate_speed;
        }
        if(skills_active[5]){
            // radar_sense is stored on this manager only. No controller field is written for it
            // here.
            radar_sense = true;
        }
        if(skills_active[4]){
            jump_scale = 82;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).jump_scale = jump_scale;
        }
        if(skills_active[3]){
            dash_distance = 10;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).dash_distance = dash_distance;
        }
        if(skills_active[2]){
            max_health = 400;
            health = 400;
            hardness = 6;
            sp_hardness = 7;
            space_suit = true;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).max_health = max_health;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).health = health;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).hardness = hardness;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).space_hardness = sp_hardness;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).space_suit = space_suit;
        }
        if(skills_active[1]){
            jump_scale = 85;
            sp_gravity = 0.04f;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).jump_scale = jump_scale;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).space_gravity = sp_gravity;
        }
        if(skills_active[0]){
            tele_dash = true;
            ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).tele_dash = tele_dash;
        }
    }

    public void LateUpdate(){
        // Runs after every Update, so the readout uses the position reached this frame.
        updateGui();
    }

    /// <summary>
    /// Anchors UI elements to screen edges by converting pixel corners to world points on UICam at
    /// its near clip plane, then adding small world-unit offsets. Start calls it once.
    /// </summary>
    public void fixGui(){
        //powerbar
        Vector3 pos = UICam.camera.ScreenToWorldPoint(new Vector3 (0, 0, UICam.camera.nearClipPlane));
        GameObject.Find("PowerBarPosition").transform.position = new Vector3 (pos.x+0.299f, GameObject.Find("PowerBarPosition").transform.position.y, GameObject.Find("PowerBarPosition").transform.position.z);
        //reset button
        Vector3 top_right = UICam.camera.ScreenToWorldPoint(new Vector3 (Screen.width, Screen.height, UICam.camera.nearClipPlane));
        GameObject.Find("ResetButton").transform.position = new Vector3 (top_right.x-0.04f, GameObject.Find("ResetButton").transform.position.y, GameObject.Find("ResetButton").transform.position.z);
        GameObject.Find("ResetButton").transform.position = new Vector3 (GameObject.Find("ResetButton").transform.position.x, top_right.y-0.06f, GameObject.Find("ResetButton").transform.position.z);
        //height text
        Vector3 top_left = UICam.camera.ScreenToWorldPoint (new Vector3 (0, Screen.height, UICam.camera.nearClipPlane));
        GameObject.Find("GUIBar").transform.position = new Vector3(top_left.x, GameObject.Find("GUIBar").transform.position.y, GameObject.Find("GUIBar").transform.position.z);
        GameObject.Find("GUIBar").transform.position = new Vector3(GameObject.Find("GUIBar").transform.position.x, top_left.y, GameObject.Find("GUIBar").transform.position.z);
        GameObject.Find("HeightText").transform.position = new Vector3(top_left.x+0.04f, GameObject.Find("HeightText").transform.position.y, GameObject.Find("HeightText").transform.position.z);
        GameObject.Find("HeightText").transform.position = new Vector3(GameObject.Find("HeightText").transform.position.x, top_left.y-0.03f, GameObject.Find("HeightText").transform.position.z);
        //life bar
        GameObject.Find("LifeBar").transform.position = new Vector3 (pos.x-0.001f, GameObject.Find("LifeBar").transform.position.y, GameObject.Find("LifeBar").transform.position.z);
        GameObject.Find("LifeBar").transform.position = new Vector3 (GameObject.Find("LifeBar").transform.position.x, pos.y, GameObject.Find("LifeBar").transform.position.z);
        //skillicons
        Vector3 icons_pos = UICam.camera.ScreenToWorldPoint(new Vector3 (Screen.width, 0, UICam.camera.nearClipPlane));
        int col = 8;
        for(uint i = 0; i < 9;i ++){
            skillIcons[i].transform.position = new Vector3(icons_pos.x - 0.06f - (col * 0.12f), skillIcons[i].transform.position.y, skillIcons[i].transform.position.z);
            skillIcons[i].transform.position = new Vector3(skillIcons[i].transform.position.x, icons_pos.y + 0.06f, skillIcons[i].transform.position.z);
            skillIcons_off[i].transform.position = new Vector3(icons_pos.x - 0.06f - (col * 0.12f), skillIcons_off[i].transform.position.y, skillIcons_off[i].transform.position.z);
            skillIcons_off[i].transform.position = new Vector3(skillIcons_off[i].transform.position.x, icons_pos.y + 0.06f, skillIcons_off[i].transform.position.z);
            col --;
        }
        //limits
        limitLeft.transform.position = new Vector3 (top_left.x + 0.05f, limitLeft.transform.position.y, limitLeft.transform.position.z);
        limitRight.transform.position = new Vector3 (top_right.x - 0.05f, limitRight.transform.position.y, limitRight.transform.position.z);
        limitLeft.SetActive(false);
        limitRight.SetActive(false);
        //tutor
        Vector3 center = UICam.camera.ScreenToWorldPoint(new Vector3(Screen.width/2, Screen.height/2, UICam.camera.nearClipPlane));
        tutorGroup.transform.Find("tutor_jump").position = new Vector3(pos.x, tutorGroup.transform.Find("tutor_jump").position.y, tutorGroup.transform.Find("tutor_jump").position.z);
        tutorGroup.transform.Find("tutor_jump").position = new Vector3(tutorGroup.transform.Find("tutor_jump").position.x, pos.y+0.3f, tutorGroup.transform.Find("tutor_jump").position.z);
        tutorGroup.transform.Find("tutor_skills").position = new Vector3(icons_pos.x, tutorGroup.transform.Find("tutor_skills").position.y, tutorGroup.transform.Find("tutor_skills").position.z);
        tutorGroup.transform.Find("tutor_skills").position = new Vector3(tutorGroup.transform.Find("tutor_skills").position.x, icons_pos.y+0.1f, tutorGroup.transform.Find("tutor_skills").position.z);
        tutorGroup.transform.Find("tutor_restart").position = new Vector3(top_right.x, tutorGroup.transform.Find("tutor_restart").position.y, tutorGroup.transform.Find("tutor_restart").position.z);
        tutorGroup.transform.Find("tutor_restart").position = new Vector3(tutorGroup.transform.Find("tutor_restart").position.x, top_right.y, tutorGroup.transform.Find("tutor_restart").position.z);
        tutorGroup.transform.Find("tutor_move").position = new Vector3(center.x, tutorGroup.transform.Find("tutor_move").position.y, tutorGroup.transform.Find("tutor_move").position.z);
        tutorGroup.transform.Find("tutor_move").position = new Vector3(tutorGroup.transform.Find("tutor_move").position.x, center.y +0.16f, tutorGroup.transform.Find("tutor_move").position.z);
        tutorGroup.transform.Find("tutor_health").position = new Vector3(pos.x, tutorGroup.transform.Find("tutor_health").position.y, tutorGroup.transform.Find("tutor_health").position.z);
        tutorGroup.transform.Find("tutor_health").position = new Vector3(tutorGroup.transform.Find("tutor_health").position.x, pos.y, tutorGroup.transform.Find("tutor_health").position.z);
		// A saved tutorial flag greater than 0 hides every hint. Otherwise the hints are shown.
		if(PlayerPrefs.GetInt("saved_tutor") > 0){
            tutorGroup.SetActive(false);
        }else{
            tutorGroup.SetActive(true);
        }
        setSkillIcons();
    }

    public void setSkillIcons(){
        // Exactly one icon of each pair is active, the lit one when the skill is active.
        for(uint i = 0; i < 9; i ++){
            if(skills_active[i]){
                skillIcons[i].SetActive(true);
                skillIcons_off[i].SetActive(false);
            }else{
                skillIcons[i].SetActive(false);
                skillIcons_off[i].SetActive(true);
            }
        }
    }

    public void updateGui(){
        // 3.48 is added to the melon's world y before scaling.
        float height = playerMelon.transform.position.y + 3.48f;
        int height_multiplier = 1;
        float real_height = 0;
        string unit = string.Empty;
        string str_height = "m";
        // While descending, the band logic is skipped, so the multiplier stays 1 and the unit
        // stays "m". The same happens for heights below 0.
        if(!((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).descending){
            if(height >= 0 && height < 40){//0 - 40
                height_multiplier = 1;
                str_height = "m";
            }else if(height >= 40 && height < 100){//40 - 100
                height_multiplier = 10;
                str_height = "m";
            }else if(height >= 100 && height < 290){//100 - 290
                height_multiplier = 100;
                str_height = "Km";
            }else if(height >= 290 && height < 600){//290 - 600
                height_multiplier = 1000;
                str_height = "Km";
            }else if(height >= 600){// 600 - ?
                height_multiplier = 40000;
                str_height = "Km";
            }
        }
        real_height = height*height_multiplier;
        // After a jump, the text changes only when a new peak is reached, so it shows the run's
        // best rather than the current height. Before a jump it shows zeros with the current
        // band's unit.
        if(((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).jumped){
            unit = real_height.ToString("00000000.##") + str_height;
            if(real_height > current_best_height){
                current_best_height = real_height;
                current_best_height_text = real_height.ToString("00000000.##") + str_height;
				((TextMesh)GameObject.Find("HeightText").GetComponent(typeof(TextMesh))).text = "Height: " + unit;
            }
        }else{
			((TextMesh)GameObject.Find("HeightText").GetComponent(typeof(TextMesh))).text = "Height: 00000000.00" + str_height;
        }
        //--- save record
        if(playerMelon.transform.position.y > 0){
            if(current_best_height >= PlayerPrefs.GetFloat("saved_height", 0)){
                total_best_height = current_best_height;
                total_best_height_text = current_best_height.ToString("00000000.##") + str_height;
                if(!new_record){
                    newRecordText.SetActive(true);
                }
                new_record = true;
            }
        }
        //---end save record
    }

    public void saveScore(){
        // The height is stored only for a run the controller marks as successful and that matches
        // or beats the saved value. Medals, the moon flag and skills are written every time.
        if(((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).success && total_best_height >= PlayerPrefs.GetFloat("saved_height")){
            stored_height = total_best_height;
            string str_height = string.Empty;
            // The unit depends only on the stored value. For example, 1500 becomes "00001500Km"
            // and 350.5 becomes "00000350.5m".
            if(stored_height >= 1000){
                str_height = "Km";
            }else{
                str_height = "m"; 
            }
            stored_height_text = stored_height.ToString("00000000.##") + str_height;
            PlayerPrefs.SetFloat("saved_height", stored_height);
            PlayerPrefs.SetString("saved_height_text", stored_height_text);
        }
        PlayerPrefs.SetInt("saved_medal_count", medal_count);
        // The moon flag is only ever set to 1 here. restart is what writes it back to 0.
        if(((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).moon_landed){
            PlayerPrefs.SetInt("saved_moon_landed", 1);
        }
        string[] s_skills = new string [9];
        for(uint i = 0; i < 9; i ++){
            if(skills_active[i]){
                s_skills[i] = "1";
            }else{
                s_skills[i] = "0";
            }
        }
        // Produces nine comma-separated flags such as "1,0,0,0,0,0,0,0,0", the format Start
        // parses.
        PlayerPrefs.SetString("saved_skills", new UnityScript.Lang.Array(s_skills).Join(","));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same persistence as saveScore, minus the height record.
    /// </summary>
    public void saveSkills(){
        PlayerPrefs.SetInt("saved_medal_count", medal_count);
        if(((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).moon_landed){
            PlayerPrefs.SetInt("saved_moon_landed", 1);
        }
        string[] s_skills = new string [9];
        for(uint i = 0; i < 9; i ++){
            if(skills_active[i]){
                s_skills[i] = "1";
            }else{
                s_skills[i] = "0";
            }
        }
        PlayerPrefs.SetString("saved_skills", new UnityScript.Lang.Array(s_skills).Join(","));
        PlayerPrefs.Save();
    }

    public void checkZone(){
        // Uses raw world y without the 3.48 offset that updateGui adds.
        float height = playerMelon.transform.position.y;
        if(height < 20){
            current_zone = 0;
        }else if(height >= 20 && height < 220){
            current_zone = 1;
        }else if(height >= 220 && height < 290){
            current_zone = 2;
        }else if(height >= 290 && height < 600){
            current_zone = 3;
        }else if(height >= 600){
            current_zone = 4;
        }
        // In space, the star system that matches the travel direction is enabled and scaled by
        // vertical speed. For example, ascending at 40 gives startSpeed 40, maxParticles 40,
        // lifetime 100 × (1/40) = 2.5, emission 40/4 = 10 and velocityScale 0.2.
        if(((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).in_space){
            if(((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).descending){
                // When descending, velocity.y is negative, so it is negated to keep every particle
                // setting positive.
                movingStarsUp.SetActive(true);
                movingStarsDown.SetActive(false);
                movingStarsUp.particleSystem.startSpeed = -playerMelon.rigidbody2D.velocity.y;
                movingStarsUp.particleSystem.maxParticles = (int)(-playerMelon.rigidbody2D.velocity.y);
                movingStarsUp.particleSystem.startLifetime = 100 * (1/-playerMelon.rigidbody2D.velocity.y);
                movingStarsUp.particleSystem.emissionRate = movingStarsUp.particleSystem.maxParticles/4;
                ParticleSystemRenderer stars_renderer = movingStarsUp.particleSystem.GetComponent<ParticleSystemRenderer>(); 
                stars_renderer.velocityScale = -playerMelon.rigidbody2D.velocity.y/200;
            }else{
                movingStarsDown.SetActive(true);
                movingStarsUp.SetActive(false);
                movingStarsDown.particleSystem.startSpeed = playerMelon.rigidbody2D.velocity.y;
                movingStarsDown.particleSystem.maxParticles = (int)playerMelon.rigidbody2D.velocity.y;
                movingStarsDown.particleSystem.startLifetime = 100 * (1/playerMelon.rigidbody2D.velocity.y);
                movingStarsDown.particleSystem.emissionRate = movingStarsDown.particleSystem.maxParticles/4;
                ParticleSystemRenderer stars_renderer = movingStarsDown.particleSystem.GetComponent<ParticleSystemRenderer>(); 
                stars_renderer.velocityScale = playerMelon.rigidbody2D.velocity.y/200;
            }
        }else{
            movingStarsUp.SetActive(false);
            movingStarsDown.SetActive(false);
        }
    }

    /// <summary>
    /// Fills obstacle_list in a fixed order: moon and mars from the controller, two single props,
    /// 35 clouds, 20 birds, 15 satellites and then the deep-space groups, 258 entries in all. Every
    /// prefab path except BlackHole carries the variant suffix.
    /// </summary>
    public void createObstacles(){
        uint i;
        Vector3 position = new Vector3 (0, 0, 0);
        uint size = 0;
        Vector3 scale = new Vector3 (0, 0, 0);
        GameObject obj = null;
        obstacle_list = new GameObject[500];
        obstacle_count = 0;
        obstacle_list[obstacle_count++] = ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).moon;
        obstacle_list[obstacle_count++] = ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).mars;
	
        // Random.Range with int arguments excludes the maximum, so x falls in -25 to 14. The float
        // overloads used for birds include both ends.
        position = new Vector3 (UnityEngine.Random.Range(-25, 15), UnityEngine.Random.Range(30, 65), 0);
        scale = new Vector3 (0.35f, 0.35f, 1);
        obj = (GameObject)Instantiate((GameObject)Resources.Load("prefabs/JuanLimon" + variant, typeof(GameObject)), position, Quaternion.identity);
        obj.name = "juanlimon";
        obj.tag = "obstacle";
        obj.transform.localScale = scale;
        obstacle_list[obstacle_count++] = obj;
        position = new Vector3 (UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(190, 290), 0);
        scale = new Vector3 (0.75f, 0.75f, 1);
        obj = (GameObject)Instantiate((GameObject)Resources.Load("prefabs/mir" + variant, typeof(GameObject)), position, Quaternion.identity);
        obj.name = "mir";
        obj.tag = "obstacle";
        obj.transform.localScale = scale;
        obstacle_list[obstacle_count++] = obj;

        // Background clouds get z from 1 to 299 and the later ten get z from -5 to -2, so they sit
        // on opposite sides of z 0, where the other obstacles are placed.
        for(i = 0; i < max_clouds - 10; i++){
            position = new Vector3(UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(10, 70), UnityEngine.Random.Range(1, 300));
            size = (uint)UnityEngine.Random.Range(4, 10);
            // size is a uint, so size/2 rounds down. A size of 5 gives a 5 × 2 cloud.
            scale = new Vector3(size, size/2, 1);
            obj = (GameObject)Instantiate((GameObject)Resources.Load("prefabs/cloud" + variant, typeof(GameObject)), position, Quaternion.identity);
            obj.name = "cloud";
            obj.tag = "cloud";
            obj.transform.localScale = scale;
            obstacle_list[obstacle_count++] = obj;
        }
        for(i = 0; i < 10; i++){
            position = new Vector3(UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(10, 70), UnityEngine.Random.Range(-5, -1));
            size = (uint)UnityEngine.Random.Range(4, 10);
            scale = new Vector3(size, size/2, 1);
            obj = (GameObject)Instantiate((GameObject)Resources.Load("prefabs/cloud" + variant, typeof(GameObject)), position, Quaternion.identity);
            obj.name = "cloud";
            obj.tag = "cloud";
            obj.transform.localScale = scale;
            obstacle_list[obstacle_count++] = obj;
        }
        for(i = 0; i < max_birds; i++){
            position = new Vector3 (UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(5.5f, 40), 0);
            size = (uint)UnityEngine.Random.Range(0.5f, 1.2f);
            scale = new Vector3 (0.6f, 0.6f, 1);
            obj = (GameObject)Instantiate((GameObject)Resources.Load("prefabs/bird" + variant, typeof(GameObject)), position, Quaternion.identity);
            obj.name = "bird";
            obj.tag = "obstacle";
            obj.transform.localScale = scale;
            obstacle_list[obstacle_count++] = obj;
        }
        for(i = 0; i < max_satellites; i++){
            position = new Vector3 (UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(70, 200), 0);
            size = (uint)UnityEngine.Random.Range(0.4f, 0.6f);
            scale = new Vector3 (0.6f, 0.6f, 1);
            obj = (GameObject)Instantiate((GameObject)Resources.Load("prefabs/satellite" + variant, typeof(GameObject)), position, Quaternion.identity);
            obj.name = "satellite";
            obj.tag = "obstacle";
            obj.transform.localScale = scale;
            obstacle_list[obstacle_count++] = obj;
        }
        for(i = 0; i < max_asteroids; i++){
            position = new Vector3 (UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(310, 600), 0);
            size = (uint)UnityEngine.Random.Range(2, 4);
            scale = new Vector3 (size, size, 1);
            obj = (GameObject)Instantiate((GameObject)Resources.Load("prefabs/asteroid" + variant, typeof(GameObject)), position, Quaternion.identity);
            obj.name = "asteroid";
            obj.tag = "obstacle";
            obj.transform.localScale = scale;
            obstacle_list[obstacle_count++] = obj;
        }
        for(i = 0; i < 40; i ++){
            position = new Vector3 (UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(600, 1450), 0);
            scale = new Vector3 (0.6f, 0.6f, 1);
            obj = (GameObject)Instantiate((GameObject)Resources.Load("prefabs/pete" + variant, typeof(GameObject)), position, Quaternion.identity);
            obj.name = "pete";
            obj.tag = "obstacle";
            obj.transform.localScale = scale;
            obstacle_list[obstacle_count++] = obj;
        }
        for(i = 0; i < 40; i ++){
            position = new Vector3 (UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(600, 1000), 0);
            size = (uint)UnityEngine.Random.Range(3, 8);
            scale = new Vector3 (size, size, 1);
            obj = (GameObject)Instantiate((GameObject)Resources.Load("prefabs/asteroid" + variant, typeof(GameObject)), position, Quaternion.identity);
            obj.name = "asteroid";
            obj.tag = "obstacle";
            obj.transform.localScale = scale;
            obstacle_list[obstacle_count++] = obj;
        }
        for(i = 0; i < 12; i++){
            position = new Vector3 (UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(800, 1400), 0);
            size = (uint)UnityEngine.Random.Range(3, 8);
            scale = new Vector3 (size, size, 1);
            // Black holes load a single prefab whatever the variant is.
            obj = (GameObject)Instantiate((GameObject)Resources.Load("prefabs/BlackHole", typeof(GameObject)), position, Quaternion.identity);
            obj.name = "blackhole";
            obj.tag = "obstacle";
            obj.transform.localScale = scale;
            obstacle_list[obstacle_count++] = obj;
        }
        for(i = 0; i < 20; i++){
            position = new Vector3 (UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(1500, 1800), 0);
            size = (uint)UnityEngine.Random.Range(6, 10);
            scale = new Vector3 (size, size, 1);
            obj = (GameObject)Instantiate((GameObject)Resources.Load("prefabs/asteroid" + variant, typeof(GameObject)), position, Quaternion.identity);
            obj.name = "asteroid";
            obj.tag = "obstacle";
            obj.transform.localScale = scale;
            obstacle_list[obstacle_count++] = obj;
        }
        for(i = 0; i < 12; i++){
            position = new Vector3 (UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(1600, 1800), 0);
            size = (uint)UnityEngine.Random.Range(3, 8);
            scale = new Vector3 (size, size, 1);
            obj = (GameObject)Instantiate((GameObject)Resources.Load("prefabs/BlackHole", typeof(GameObject)), position, Quaternion.identity);
            obj.name = "blackhole";
            obj.tag = "obstacle";
            obj.transform.localScale = scale;
            obstacle_list[obstacle_count++] = obj;
        }
    }

    public void cleanObstacles(){
        // Calls ObstacleResetter.reset on every entry except clouds and the objects named "moon"
        // and "mars". Every other prefab therefore needs that component.
        for(uint i = 0; i < obstacle_count; i++){
            if(obstacle_list[i].name != "cloud" && obstacle_list[i].name != "moon" && obstacle_list[i].name != "mars"){
                ((ObstacleResetter)obstacle_list[i].GetComponent(typeof(ObstacleResetter))).reset();
            }
        }
    }

    public void destroyObstacles(){
        // Destroys every listed object with a non-empty name, including the moon and mars taken
        // from the controller.
        for(uint i = 0; i < obstacle_count; i++){
            if(!string.IsNullOrEmpty(obstacle_list[i].name)){
                Destroy(obstacle_list[i]);
            }
        }
    }

    public void manageObstacles(){
        uint i;
        Vector3 melon_position = playerMelon.transform.position;
        // Non-cloud obstacles more than 40 units from the melon are deactivated and reactivated
        // once within range. Clouds are never touched here. This runs over all 258 entries every
        // frame.
        for(i = 0; i < obstacle_count; i++){
            if(obstacle_list[i].name != "cloud"){
                if((obstacle_list[i].transform.position - melon_position).magnitude > 40){
                    obstacle_list[i].SetActive(false);
                }else{
                    obstacle_list[i].SetActive(true);
                }
            }
        }
    }

    public void reset(){
        // Puts the level back to its pre-jump state without reloading: overlays are hidden,
        // per-run heights cleared, obstacles reset, the camera moved to (-34, 21), the melon and
        // bar restored to their start poses, and controller run flags cleared. Skills are then
        // reapplied.
        playerMelon.SetActive(true);
        powerBar.SetActive(false);
        resetButton.SetActive(true);
        failZone.SetActive(true);
        endScreen.transform.Find("Death").gameObject.SetActive(false);
        endScreen.transform.Find("Success").gameObject.SetActive(false);
        endScreen.transform.Find("Fault").gameObject.SetActive(false);
        endScreen.transform.Find("Fail").gameObject.SetActive(false);
        endScreen.transform.Find("Moon").gameObject.SetActive(false);
        endScreen.transform.Find("Mars").gameObject.SetActive(false);
        endScreen.SetActive(false);
        skillScreen.SetActive(false);
        scores.SetActive(false);
        confirm.transform.Find("YesNo").gameObject.SetActive(false);
        confirm.transform.Find("Ok").gameObject.SetActive(false);
        confirm.transform.Find("Type").gameObject.SetActive(false);
        confirm.SetActive(false);
        limitLeft.SetActive(false);
        limitRight.SetActive(false);
        newRecordText.SetActive(false);
		((TextMesh)GameObject.Find ("NewRecord_text").GetComponent(typeof(TextMesh))).text=string.Empty;
        if(ads){
            Destroy(ads);
        }
        // Only per-run values are cleared and PlayerPrefs is not touched, which is why confirmYes
        // saves before calling reset.
        total_best_height = 0;
        total_best_height_text = "00000000.00m";
        current_best_height = 0;
        current_best_height_text = "00000000.00m";
        stored_height_text = "00000000.00m";
        stored_height = 0;
        new_record = false;
        resetting = false;
        // The tutorial is shown while the saved flag is 0. It is not hidden here when the flag is
        // set.
        if(PlayerPrefs.GetInt("saved_tutor", 0) == 0){
            tutorGroup.SetActive(true);
        }
        cleanObstacles();
        GameObject.Find("Main Camera").transform.position = new Vector3(-34, 21, GameObject.Find("Main Camera").transform.position.z);
        ((FollowingCamera)GameObject.Find("Main Camera").GetComponent(typeof(FollowingCamera))).zooming_in = true;
        ((FollowingCamera)GameObject.Find("Main Camera").GetComponent(typeof(FollowingCamera))).following_x = true;
        playerMelon.transform.position = melon_pos;
        playerMelon.transform.rotation = Quaternion.identity;
        ((Rigidbody2D)playerMelon.GetComponent(typeof(Rigidbody2D))).velocity = new Vector2(0, 0);
        ((Rigidbody2D)playerMelon.GetComponent(typeof(Rigidbody2D))).angularVelocity = 0;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).health = ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).max_health;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).showingDeadMelon = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).lock_jump = true;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).descending = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).pause = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).impulse = 0;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).firstMove = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).charging_jump = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).jumped = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).landed = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).fault = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).success = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).fail = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).moon_landed = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).mars_landed = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).min_height_passed = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).dashing = false;
        ((MelonController2D)playerMelon.GetComponent(typeof(MelonController2D))).dash_time = Time.time;
        playerMelon.transform.Find("Tele").gameObject.SetActive(false);
        playerMelon.transform.Find("BrokenHelmet").gameObject.SetActive(false);
        playerMelon.renderer.enabled = true;
        if(GameObject.Find("BrokenMelon")){
            Destroy(GameObject.Find("BrokenMelon"));
        }
        GameObject.Find("Bar").transform.position = bar_pos;
        GameObject.Find("Bar").transform.rotation = Quaternion.identity;
        ((Rigidbody2D)GameObject.Find("Bar").GetComponent(typeof(Rigidbody2D))).gravityScale = 0;
        ((Rigidbody2D)GameObject.Find("Bar").GetComponent(typeof(Rigidbody2D))).velocity = new Vector2(0, 0);
        ((Rigidbody2D)GameObject.Find("Bar").GetComponent(typeof(Rigidbody2D))).angularVelocity = 0;
        // setSkills runs after the controller fields are reset, so skill bonuses such as raised
        // health and max_health are applied on top of them.
        setSkills();
        setSkillIcons();
        if(!skills_active[2]){
            ((SpriteRenderer)playerMelon.GetComponent(typeof(SpriteRenderer))).sprite = (Sprite)Resources.Load("Textures/melon" + variant, typeof(Sprite));
        }else{
            ((SpriteRenderer)playerMelon.GetComponent(typeof(SpriteRenderer))).sprite = (Sprite)Resources.Load("Textures/melon_space" + variant, typeof(Sprite));
        }
    }
		
    /// <summary>
    /// Waits for the end of the frame so the frame is fully rendered before ScreenshotManager
    /// captures it. The file name adds the month, day, hour, minute and second.
    /// </summary>
    public IEnumerator shareScore(){
        yield return new WaitForEndOfFrame();
        StartCoroutine(ScreenshotManager.Save ("Melvin_Score_" + System.DateTime.Now.ToString ("MMddhhmmss"), "Melvin Scores", true));
    }

    public string GetHtmlFromUri(string resource)
    {
        // Performs a blocking request, which is why Awake calls it from the thread pool.
        string html = string.Empty;
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
        try
        {
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                // Only status codes from 200 through 298 are read. Any other status returns the
                // empty string.
                if ((int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200)
                {
                    using (StreamReader reader = new StreamReader (resp.GetResponseStream ())) {
						//We will limit the size of our readed HTML to improve performance
						char[] buffer = new char[80];
	                reader.Read(buffer,0,buffer.Length);
	                foreach(char ch in buffer)
	                {
	                    html +=ch;
					}
					}
                }
            }
        }
        catch (System.Exception)
        {
            // Any failure, including a WebException from GetResponse, results in an empty string,
            // which Awake treats as no connection.
            return string.Empty;
        }
        return html;
    }
}
