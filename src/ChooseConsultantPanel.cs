/*
 * Lets the player enter a band name and pick a female, male or robot consultant. Show pushes the
 * canvas, clears the name field and loads the localized prompt and the avatar sprites. Each button
 * requires a non-empty name and sets the consultant type; ContinueButtonPressed then stores the
 * name, pops the canvas and refreshes the tutorial button's avatar.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseConsultantPanel : MonoBehaviour {
    public const string consultant_text_key = "ChooseConsultantText";
    public Text ChooseConsultantText;
    public Button FemaleButton;
    public Button MaleButton;
    public Button RobotButton;
    public InputField BandNameInputField;
    public ConsultantAvatars ConsultantAvatars;
    public SelectHomeTownTutorialButton tutorialButton;

    public Canvas canvas;

    void Awake (){
        FemaleButton.onClick.AddListener (() => FemaleButtonPressed ());
        MaleButton.onClick.AddListener (() => MaleButtonPressed ());
        RobotButton.onClick.AddListener (() => RobotButtonPressed ());
    }

    public void Show(){
        CanvasStack.Push (canvas);

        BandNameInputField.text = string.Empty;

        ChooseConsultantText.text = Localization.Get(consultant_text_key);

        FemaleButton.image.sprite = ConsultantAvatars.FemaleImage;
        MaleButton.image.sprite = ConsultantAvatars.MaleImage;
        RobotButton.image.sprite = ConsultantAvatars.AndrogynousImage;
    }

    private void FemaleButtonPressed(){
        // Any non-empty text passes, even spaces only; an empty field shows a notice and leaves
        // the type and the canvas stack unchanged.
        if (BandNameInputField.text.Length > 0) {
            Player.Instance.consultant.type = Consultant.ConsultantType.Female;
            ContinueButtonPressed ();
        } else {
            ShowBandNameError ();
        }
    }

    private void MaleButtonPressed(){
        if (BandNameInputField.text.Length > 0) {
            Player.Instance.consultant.type = Consultant.ConsultantType.Male;
            ContinueButtonPressed ();
        } else {
            ShowBandNameError ();
        }
    }

    private void RobotButtonPressed(){
        if (BandNameInputField.text.Length > 0) {
            Player.Instance.consultant.type = Consultant.ConsultantType.Robot;
            ContinueButtonPressed ();
        } else {
            ShowBandNameError ();
        }
    }

    private void ShowBandNameError(){
        InformationPanel.Instance.Notice ("Please enter a band name.", null);
    }

    public void ContinueButtonPressed(){
        Player.Instance.BandName = BandNameInputField.text;

        UISound.Click ();
        // Pops whatever canvas is on top, so this relies on the panel still being the top canvas.
        CanvasStack.Pop ();

        tutorialButton.ReloadAvatarAndDisplay();
    }

    void Update(){
        if (Input.GetKeyDown (KeyCode.Escape)) {
            // Escape acts only while this canvas is on top and behaves like choosing the robot, so
            // it still needs a band name.
            if (CanvasStack.Peek () == GetComponent<Canvas> ()) {
                RobotButtonPressed();
            }
        }
    }
}
