/*
 * Runs the in-fight HUD for two teams of up to three fighters. Each frame Update polls the fight
 * manager singleton for each colour slot, with BLUE, GREEN and YELLOW on the left and RED, ORANGE
 * and PURPLE on the right. It switches the active markers and writes health and each team's super
 * value into labels. When the fight reports it has finished, the win or lose message is shown once
 * and a countdown starts; when the countdown ends, the screen exits and follows the GameOver link.
 * OnShowScreen clears the finish flag, sets time scale to 1 and shows mobile controls only on
 * mobile.
 */
using UnityEngine;

public class GameScreen : ScreenBase
{
    const float             TIME_SHOW_FINISHMESSAGE = 3.0f;
    /// <summary>
    /// These strings are put straight into the message label as text, not looked up in
    /// localisation.
    /// </summary>
    const string            LOCAL_TEXT_ID_PLAYERWON = "You WIN!";
    const string            LOCAL_TEXT_ID_PLAYERLOST = "You LOSE!";
    public GameObject       _leftActive1;
    public UILabel          _leftLife1;
    public GameObject       _leftActive2;
    public UILabel          _leftLife2;
    public GameObject       _leftActive3;
    public GameObject       _leftTitle3;
    public UILabel          _leftLife3;
    public UILabel          _leftSuper;
    public GameObject       _rightActive1;
    public UILabel          _rightLife1;
    public GameObject       _rightActive2;
    public UILabel          _rightLife2;
    public GameObject       _rightActive3;
    public GameObject       _rightTitle3;
    public UILabel          _rightLife3;
    public UILabel          _rightSuper;
    public UILabel          _finishMessage;
    public GameObject[]     _mobileControls;

    /// <summary>
    /// -1 means no countdown is running. The timer is set to TIME_SHOW_FINISHMESSAGE only when the
    /// finish message first appears.
    /// </summary>
    float                   _finishTimer = -1;
    /// <summary>
    /// Keeps the finish message and its countdown from restarting on every frame after the fight
    /// ends.
    /// </summary>
    bool                    _hadFinished;
    bool                    _showMobileControls;

    public void  Back() 
    {
        ExitScreen(() => { Facades<FlowFacade>.Instance.FollowLink("GameOver"); }, 0);
    }
     
    public void             Pause()
    {
        Navigate("Paused");
    }

    protected override void OnShowScreen()
    {
        // Time scale is set back to 1 on showing, so the fight and the scaled-time finish
        // countdown both advance.
        Time.timeScale = 1.0f;
        _showMobileControls = GameDefines.GlobalDefines.IS_MOBILE;
        _hadFinished = false;
        if (_finishMessage != null)
        {
            _finishMessage.gameObject.SetActive(false);
        }

        if (_mobileControls != null)
        {
            for (int i = 0; i < _mobileControls.Length; i++)
            {
                if (_mobileControls[i] == null)
                { continue; }

                _mobileControls[i].SetActive(_showMobileControls);
            }
        }
        base.OnShowScreen();
    }

    protected override void Update()
    {
        base.Update();

        if(_finishTimer > 0.0f) {
            // Scaled Time.deltaTime stops the countdown while Time.timeScale is 0; e.g. at 60
            // frames per second the 3.0 s message lasts about 180 frames.
            _finishTimer -= Time.deltaTime;
            if(_finishTimer < 0.0f) {
                _hadFinished = false;
                ExitScreen(() => { Facades<FlowFacade>.Instance.FollowLink("GameOver"); }, 0);
                // Returns right after starting the exit, so no labels are written on that frame.
                return;
            }
        }

        // Each widget is optional, and a null reference just skips its slot.
        if (_leftActive1 != null)
        {
            _leftActive1.SetActive(ManagerFight._pInstance.GetFighterActiveFromColour(GameDefines.EColour.BLUE));
        }
        if (_leftActive2 != null)
        {
            _leftActive2.SetActive(ManagerFight._pInstance.GetFighterActiveFromColour(GameDefines.EColour.GREEN));
        }
        if (_leftActive3 != null)
        {
            _leftActive3.SetActive(ManagerFight._pInstance.GetFighterActiveFromColour(GameDefines.EColour.YELLOW));
        }

        if (_rightActive1 != null)
        {
            _rightActive1.SetActive(ManagerFight._pInstance.GetFighterActiveFromColour(GameDefines.EColour.RED));
        }
        if (_rightActive2 != null)
        {
            _rightActive2.SetActive(ManagerFight._pInstance.GetFighterActiveFromColour(GameDefines.EColour.ORANGE));
        }
        if (_rightActive3 != null)
        {
            _rightActive3.SetActive(ManagerFight._pInstance.GetFighterActiveFromColour(GameDefines.EColour.PURPLE));
        }

        if (_leftLife1 != null)
        {
            _leftLife1.text = ManagerFight._pInstance.GetFighterHealthValueFromColour(GameDefines.EColour.BLUE).ToString();
        }
        if (_leftLife2 != null)
        {
            _leftLife2.text = ManagerFight._pInstance.GetFighterHealthValueFromColour(GameDefines.EColour.GREEN).ToString();
        }
        if (_leftLife3 != null)
        {
            _leftLife3.text = ManagerFight._pInstance.GetFighterHealthValueFromColour(GameDefines.EColour.YELLOW).ToString();
        }

        if (_rightLife1 != null)
        {
            _rightLife1.text = ManagerFight._pInstance.GetFighterHealthValueFromColour(GameDefines.EColour.RED).ToString();
        }
        if (_rightLife2 != null)
        {
            _rightLife2.text = ManagerFight._pInstance.GetFighterHealthValueFromColour(GameDefines.EColour.ORANGE).ToString();
        }
        if (_rightLife3 != null)
        {
            _rightLife3.text = ManagerFight._pInstance.GetFighterHealthValueFromColour(GameDefines.EColour.PURPLE).ToString();
        }

        if (_leftSuper != null)
        {
            _leftSuper.text = ManagerFight._pInstance.GetSuperValueForTeam(EAllegiance.PLAYER).ToString();
        }
        if (_rightSuper != null)
        {
            _rightSuper.text = ManagerFight._pInstance.GetSuperValueForTeam(EAllegiance.ENEMY).ToString();
        }

        // Shows the message only once per finish, since _hadFinished blocks repeats until the
        // countdown expires and clears it.
        if (_finishMessage != null && ManagerFight._pInstance._pHasFinished && !_hadFinished)
        {
            _finishMessage.gameObject.SetActive(true);
            _finishMessage.text = ManagerFight._pInstance._pPlayerWon ? LOCAL_TEXT_ID_PLAYERWON : LOCAL_TEXT_ID_PLAYERLOST;
            _hadFinished = true;
            _finishTimer = TIME_SHOW_FINISHMESSAGE;
        }

    }
}
