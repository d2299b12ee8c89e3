/*
 * Shows the player's PlayFab ID and display name and lets the player change the display name,
 * register an email with a username and password, or log in by email. The cached state on the
 * Login component found in Start decides which branch each method takes. An empty _email selects
 * the unsuffixed fields, error panel and profileUpdaterNew. A set _email selects the fields ending
 * in 1, errorButton1 and profileLogin. Each PlayFab call reports its outcome by activating an
 * error panel with a message.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;

public class Profile : MonoBehaviour
{

    private GameObject main;
    private Login login;

    public Text id;
    public Text _displaynameout;
    public Text _displaynamein;
    public Text _emailout;
    public Text _emailin;
    public Text _pass;
    public Text _username;
    public GameObject profileUpdaterNew;
    public GameObject profileLogin;

    public Text _error;
    public GameObject errorButton;
    public GameObject errorButton1;

    public Text id1;
    public Text _displaynameout1;
    public Text _displaynamein1;

    public Text _emailin1;
    public Text _pass1;
    public Text _error1;
    public Text userID;

    void Start()
    {
        
        // GameObject.Find returns only an active object with this exact name. If none exists, main
        // is null and the next line throws.
        main = GameObject.Find("LoginMain");
        login = main.GetComponent<Login>();

         userID.enabled = false;
        
         // The same empty-email test drives UpdateName and LoadProfile, so these labels match the
         // fields used in the unregistered panel.
         if (login._email == null || login._email == string.Empty)
         {
            id.text = "ID: " + login.PlayFabId;
            _displaynameout.text = "Player Display Name: " + login._displayName;
            _emailout.fontSize = 20;
            _emailout.text = "Enter username, email and password to register + Register";
         
         }
     

         else 
         {
            id1.text = "ID: " + login.PlayFabId;
            _displaynameout1.text = "Player Display Name: " + login._displayName;
            
         }
         
        
    }

    


    public void UpdateName()
    {
         if (login._email == null || login._email == string.Empty)
         {
            
            var PlayerName = _displaynamein.text;
            var request = new UpdateUserTitleDisplayNameRequest { DisplayName = PlayerName };
            // The callbacks capture PlayerName, so the cached _displayName and label change only
            // after the server accepts the new name.
            PlayFabClientAPI.UpdateUserTitleDisplayName(request,
                result => { login._displayName = PlayerName; errorButton.SetActive(true);_error.text = "Player Display Name Update Successful";
                  _displaynameout.text = "Player Display Name: " + PlayerName; },
                error => { errorButton.SetActive(true);_error.text = error.ErrorMessage;  });
            

         }

         else 
         {

            var PlayerName = _displaynamein1.text;
            var request = new UpdateUserTitleDisplayNameRequest { DisplayName = PlayerName };
            // In the registered branch a successful update shows no message; only errors open
            // errorButton1.
            PlayFabClientAPI.UpdateUserTitleDisplayName(request,
                result => { login._displayName = PlayerName; _displaynameout1.text = "Player Display Name: " + PlayerName; },
                error => { errorButton1.SetActive(true);_error1.text = error.ErrorMessage;  });
            

         }
         
    
    }

    public void Login()
    {
        
        var email = _emailin1.text;
        var password = _pass1.text;
        // The title set in PlayFabSettings is sent with the request.
        var request = new LoginWithEmailAddressRequest { Email = email, Password = password, TitleId=PlayFabSettings.TitleId};
        // The label uses login._userName, which is not taken from the login result. If Register
        // never ran in this session, it shows whatever value the Login component already holds.
        PlayFabClientAPI.LoginWithEmailAddress(request, result => { userID.enabled = true; userID.text = login._userName + " Logged In"; errorButton1.SetActive(true);_error1.text ="Login Successful";  }, error => { errorButton1.SetActive(true);_error1.text = error.ErrorMessage;  });
        
    }




    public void Register()
    {

        var email = _emailin.text;
        var password = _pass.text;
        var username = _username.text;

        var request = new AddUsernamePasswordRequest { Email = email, Password = password, Username = username };
        // Setting login._email makes the other methods treat the player as registered, so
        // LoadProfile then opens profileLogin.
        PlayFabClientAPI.AddUsernamePassword ( request, result => { login._email = email; login._userName = username; errorButton.SetActive(true);_error.text ="Registration Successful";  }, error => {  errorButton.SetActive(true);_error.text = error.ErrorMessage; });

    }
    

    public void LoadProfile()
    {
        // After a successful Register, _email is set, so the next call opens profileLogin instead.
        if (login._email == null || login._email == string.Empty)
        {
            profileUpdaterNew.SetActive(true);
        }

        else
        {

            profileLogin.SetActive(true);

        }
    }

    /// <summary>
    /// Hides the panel that is open, which registration may have made differ from the one the email picks.
    /// </summary>
    public void CloseProfile()
    {

        // profileUpdaterNew is checked first. If it is inactive, profileLogin is hidden even if it
        // was not open.
        if (profileUpdaterNew.activeSelf)
        {
            profileUpdaterNew.SetActive(false);
        }

        else
        {

            profileLogin.SetActive(false);

        }
    }

    public void CloseErrorButton()
    {
        // Both panels are hidden together, so one close handler works for either branch.
        errorButton.SetActive(false);
        errorButton1.SetActive(false);
    }


}
