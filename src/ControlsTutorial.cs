/*
 * On a first play, walks the player through move, jump and slide hints in order. Start hides every
 * hint, then fades in the left and right arrows after a 2 second delay. Update polls the player
 * and moves _currentState one step each time a trigger is seen: the player starting to move, then
 * the jump flag, then the slide flag. After the down arrow fades out, the component switches
 * itself off, clears IsFirstPlay and reports the tutorial as complete.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ControlsTutorial : MonoBehaviour
{
    enum State
    {
        Nop,
        ScanningForHorizontalInput,
        ScanningForJump,
        ScanningForSlide
    }

    public GameObject HorizontalControls;
    public Image LeftArrow;
    public Image RightArrow;
    public GameObject JumpControls;
    public Image UpArrow;
    public GameObject SlideControls;
    public Image DownArrow;

    private bool _isRequired;
    
    private State _currentState;

    private Player _player;
    
    private void Start()
    {
        HorizontalControls.SetActive(false);
        
        // A zero-length fade makes the arrows transparent at once, so they can fade up to full
        // later.
        LeftArrow.DOFade(0.0f, 0.0f);
        RightArrow.DOFade(0.0f, 0.0f);
        
        JumpControls.SetActive(false);
        
        UpArrow.DOFade(0.0f, 0.0f);
        
        SlideControls.SetActive(false);
        
        DownArrow.DOFade(0.0f, 0.0f);

        _currentState = State.Nop;

        _isRequired = Data.DataManager.Data.IsFirstPlay;

        // Turning the component off stops Update from running when no tutorial is needed.
        enabled = _isRequired;

        if (!_isRequired)
        {
            return;
        }

        HorizontalControls.SetActive(true);
        // _currentState stays Nop until this delayed fade finishes, so Update does nothing for
        // roughly the first 2.3 seconds.
        DOVirtual.DelayedCall(2.0f, fadeUpHorizontalControls);
    }

    private void Update()
    {
        switch (_currentState)
        {
            case State.ScanningForHorizontalInput:
                scanForHorizontalInput();
                return;
            case State.ScanningForJump:
                scanForJump();
                return;
            case State.ScanningForSlide:
                scanForSlide();
                return;
        }
    }

    private void scanForHorizontalInput()
    {
        // The arrows stay on screen until the player reaches the Moving state.
        if (_player.CurrentState != Player.State.Moving)
        {
            return;
        }
        
        fadeDownHorizontalControls();
        // The state advances at once, while the arrows are still fading out over 0.2 seconds.
        _currentState = State.ScanningForJump;
    }

    private void scanForJump()
    {
        if (!_player.JumpTutorialTriggered)
        {
            return;
        }
        
        fadeUpJumpControls();
        _currentState = State.ScanningForSlide;
    }

    private void scanForSlide()
    {
        if (!_player.SlideTutorialTriggered)
        {
            return;
        }
        
        fadeUpSlideControls();
        _currentState = State.Nop;
    }

    private void fadeUpHorizontalControls()
    {
        LeftArrow.DOFade(1.0f, 0.3f);
        RightArrow.DOFade(1.0f, 0.3f).OnComplete(() =>
        {
            // _player is set before the state leaves Nop, because every scan method reads it.
            _player = GameController.Instance.Player;
            _currentState = State.ScanningForHorizontalInput;
        });
    }

    private void fadeDownHorizontalControls()
    {
        LeftArrow.DOFade(0.0f, 0.2f);
        RightArrow.DOFade(0.0f, 0.2f).OnComplete(() =>
        {
            HorizontalControls.SetActive(false);
        });
    }

    private void fadeUpJumpControls()
    {
        JumpControls.SetActive(true);
        
        UpArrow.DOFade(1.0f, 0.2f).OnComplete(() =>
        {
            // The arrow stays fully visible for 1 second, then fades out over 0.1 seconds before
            // its group is hidden.
            UpArrow.DOFade(0.0f, 0.1f).SetDelay(1.0f).OnComplete(() =>
            {
                JumpControls.SetActive(false);
            });
        });
    }

    private void fadeUpSlideControls()
    {
        SlideControls.SetActive(true);
        
        DownArrow.DOFade(1.0f, 0.2f).OnComplete(() =>
        {
            DownArrow.DOFade(0.0f, 0.1f).SetDelay(1.0f).OnComplete(() =>
            {
                // The state is already Nop, and turning the component off stops Update from
                // polling at all.
                enabled = false;
                SlideControls.SetActive(false);
                // Clearing this flag makes Start skip the tutorial on later runs.
                Data.DataManager.Data.IsFirstPlay = false;
                Data.AnalyticsHandler.Instance.TutorialComplete();
            });
        });
    }
}
