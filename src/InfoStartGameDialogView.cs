/*
 * Holds the title, info and status text, the barrel colour and the visibility of two buttons for a
 * start-game dialog, and pushes them to its NGUI widgets. Each setter only stores a value and
 * raises isUpdate. The next Update copies every stored value to its widget in one pass and then
 * clears the flag. Unity runs Start before the first Update, so values set right after the dialog
 * is created are still applied once Start has found the widgets.
 */
using UnityEngine;

public class InfoStartGameDialogView : MonoBehaviour {

	private UILabel titelLabel;
	private UILabel infoLabel;
	private UILabel statusLabel;
	private UIButton cancelButton;
    private UIButton okButton;
	private UI2DSprite barrel;
	
	/// <summary>
	/// Dirty flag that batches changes: several setter calls in one frame lead to a single widget
	/// refresh.
	/// </summary>
	private bool isUpdate;

	private string titelText = string.Empty;
	private string infoText = string.Empty;
	private string statusText = string.Empty;
	/// <summary>
	/// Defaults: cancel is shown and OK is hidden until a setter or disable method changes them.
	/// </summary>
	private bool isCancelButton = true;
    private bool isOKButton = false;
	private Color barrelColor = Color.white;

	public void Update () {
		if (isUpdate){
			if (titelLabel != null) {
				titelLabel.text = titelText;
			}
			
			if (infoLabel != null) {
				infoLabel.text = infoText;
			}
			
			if (statusLabel != null) {
				statusLabel.text = statusText;
			}
			
			if (barrel != null) {
				barrel.color = barrelColor;
			}
			
			
			// Both states are written each time, so a button hidden earlier comes back as soon as
			// its flag is set again.
			if (cancelButton != null) {
				if (isCancelButton){
					NGUITools.SetActive(cancelButton.gameObject, true);
				}
				else{
					NGUITools.SetActive(cancelButton.gameObject, false);
				}
			}

            if (okButton != null)
            {
                if (isOKButton)
                {
                    NGUITools.SetActive(okButton.gameObject, true);
                }
                else
                {
                    NGUITools.SetActive(okButton.gameObject, false);
                }
            }
			isUpdate = false;
		}
	}

	/// <summary>
	/// Widget paths are fixed. A missing component gives null, which the checks in Update skip, but
	/// a missing child makes FindChild return null and the call throws.
	/// </summary>
	private void Start () {
		titelLabel = transform.FindChild("InfoTitel").GetComponent<UILabel>();
		infoLabel = transform.FindChild("InfoText").GetComponent<UILabel>();
		statusLabel = transform.FindChild("StatusText").GetComponent<UILabel>();
		cancelButton = transform.FindChild("ButtonCancel/Background").GetComponent<UIButton>();
        okButton = transform.FindChild("ButtonOK/Background").GetComponent<UIButton>();
		barrel = transform.FindChild("UnitContainer/Barrel").GetComponent<UI2DSprite>();
	}

	public void SetTitel(string titel){
		titelText = titel;		
		isUpdate = true;
	}

	public void SetInfo(string info){
		infoText = info;	
		isUpdate = true;
	}

	public void SetStatusText(string status){
		statusText = status;
		isUpdate = true;
	}

	/// <summary>
	/// Marks the cancel button to be shown on the next Update; DisableButtonCancel reverses it.
	/// </summary>
	public void SetButtonCancelActive(string message){
		
		isCancelButton = true;
		isUpdate = true;
	}
    public void SetButtonOKActive(string message)
    {
        isOKButton = true;
        isUpdate = true;
    }

	public void SetBarrelColor(Color col){
		barrelColor = col;
		isUpdate = true;
	}

	public void DisableButtonCancel(){
		isCancelButton = false;
		isUpdate = true;
	}
    public void DisableButtonOK()
    {
        isOKButton = false;
        isUpdate = true;
    }
}
