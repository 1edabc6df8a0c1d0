/*
 * Login prompt that forwards the login press to the manager singleton and closes on skip.
 */
using UnityEngine;

public class FacebookLoginUI : MonoBehaviour
{
    public GameObject contentPane;
    public UnityEngine.UI.Button loginButton;

    public void Login()
    {
        FacebookManager.instance.Login();
    }

    public void Skip()
    {
        SetState(false);
    }

    public void SetState( bool show )
    {
        if( show )
        {
            contentPane.SetActive( true );
        }
        else
        {
            // Hiding destroys the object, so this prompt cannot be shown again afterwards.
            Destroy(gameObject);
        }
    }

}
