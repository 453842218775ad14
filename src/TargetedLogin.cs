using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;

namespace FaithCMSControls
{
    /// <summary>
    /// Modeled after the Forms Authentication process: http://www.asp.net/learn/security/tutorial-01-cs.aspx.
    /// Instead of returning with a Page.IsValid method call to process the logic, the control has its corresponding button's
    /// OnClick event handler hooked to a method that properly directs the user to a specific page.
    /// </summary>
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:TargetedLogin runat=server></{0}:TargetedLogin>")]
    [Serializable()]
    public class TargetedLogin : CompositeControl
    {
        /// <summary>
        /// Child Control that inputs the username.
        /// </summary>
        protected TextBox textBoxUserName;

        /// <summary>
        /// Child Control that inputs the password.
        /// </summary>
        protected TextBox textBoxPassword;

        /// <summary>
        /// Child Control that displays the word "Username: ".
        /// </summary>
        protected Label lblUserName;

        /// <summary>
        /// Child Control that displays the word "Password: ".
        /// </summary>
        protected Label lblPassword;

        /// <summary>
        /// Child Control that allows the user to choose a destination after a successful login.
        /// </summary>
        protected DropDownList destList;

        /// <summary>
        /// Child Control that authenticates the user.
        /// </summary>
        protected Button submitButton;

        /// <summary>
        /// Raised by OnAuthenticated after the login button is clicked; can be hooked at runtime for error checking.
        /// </summary>
        public event EventHandler UserAuthenticated;

        /// <summary>
        /// Currently is not being used. This would allow for generic text properties, but all of the CompositeControl's
        /// child controls themselves have one. Because of ViewState, using this would have all of the child controls with
        /// its properties set initially; this would be an inefficient use of ViewState.
        /// </summary>
        public string Text
        {
            get
            {
                return "Not Implemented";
            }
            set
            {
                try
                {
                    throw new NotImplementedException("This text property isn't being used. Child Control properties are being used instead to prevent ViewState clutter.");
                }
                catch (NotImplementedException nie)
                {
                    System.Console.WriteLine(nie.Message);
                }
            }
        }

        /// <summary>
        /// Reference to the child Control that allows the user to find out what's typed in the textbox, or put text in the textbox.
        /// </summary>
        public string UserText
        {
            get
            {
                return textBoxUserName.Text;
            }
            set
            {
                textBoxUserName.Text = value;
            }
        }

        /// <summary>
        /// Same as UserText but for the password.
        /// </summary>
        public string PasswordText
        {
            get 
            {
                return textBoxPassword.Text; 
            }
            set 
            {
                textBoxPassword.Text = value;
            }
        }

        /// <summary>
        /// Destination link for where the user should be directed after they login successfully.
        /// Writes a message to the console if the DropDownList doesn't contain an item.
        /// </summary>
        public string Destination
        {
            get 
            {
                return destList.SelectedValue; 
            }
            set 
            {
                ListItem choicePresent = destList.Items.FindByValue(value);
                if (choicePresent != null)
                {
                    destList.SelectedValue = choicePresent.Value;
                }
                else
                {
                    System.Console.WriteLine("This value is not in the list.");
                }
            }
        }

        /// <summary>
        /// Dictionary used to pair user friendly names with destination paths in a way you prefer.
        /// </summary>
        Dictionary<string, string> dictionaryDestinations;

        /// <summary>
        /// List that contains the actual destination paths to be directed to if a key is in the dictionary.
        /// </summary>
        List<string> targetLocations;

        /// <summary>
        /// OnInit is used to load list values from the dropbox. If they are changed in the future, modifying this adds more options to direct users with.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();

            dictionaryDestinations = new Dictionary<string, string>();
            targetLocations = new List<string>();
            targetLocations.Add("Admin/AdminPage.aspx");
            targetLocations.Add("Admin/AdminNews.aspx");
            targetLocations.Add("Admin/AdminImages.aspx");
            targetLocations.Add("Admin/AdminAudio.aspx");
            targetLocations.Add("Admin/AdminVideo.aspx");

            for (int i = 0; i < destList.Items.Count; ++i)
            {  
                dictionaryDestinations.Add(destList.Items[i].Text, targetLocations[i]);
                destList.Items[i].Value = targetLocations[i];
            }
            Destination = dictionaryDestinations["Admin Dashboard"];
        }

        /// <summary>
        /// Stub that should be changed depending on how you look up usernames and make sure they exist. Forms Authentication has some built-in functions
        /// for that, but this uses a simpler approach.
        /// Redirects the user to the selected destination and then raises UserAuthenticated.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        public void OnAuthenticated(object o, EventArgs e)
        {
            if (!(Destination == null || Destination == "No Destination"))
            {
                HttpContext.Current.Response.Redirect(Destination, false);
            }
            UserAuthenticated?.Invoke(o, e);
        }
        
        // Mixing in controls in code, NOT HTML markup.
        #region Child Controls

        /**
         * Code that is overwritten to allows us to add the child controls to the containing Control.
         * lblUserName: Add, set text, etc. here. 
         */
        protected override void CreateChildControls()
        {
            lblUserName = new Label();
            lblUserName.Text = "Username: ";
            Controls.Add(lblUserName);

            // add form control
            textBoxUserName = new TextBox();
            Controls.Add(textBoxUserName);

            // do some layout nonsense
            Controls.Add(new LiteralControl("<br/>"));

            // do the same again for our password text box.
            lblPassword = new Label();
            lblPassword.Text = "Password: ";
            Controls.Add(lblPassword);

            // add form control
            textBoxPassword = new TextBox();
            textBoxPassword.TextMode = TextBoxMode.Password;
            Controls.Add(textBoxPassword);

            Controls.Add(new LiteralControl("<br/>"));

            // do our layout nonsense again to get that nice (X)HTML look
            Controls.Add(new LiteralControl("<br/>"));

            // create and add the destination list
            destList = new DropDownList();
            destList.Items.Add(new ListItem("Admin Dashboard"));
            destList.Items.Add(new ListItem("Add News"));
            destList.Items.Add(new ListItem("Add Photos"));
            destList.Items.Add(new ListItem("Add Audio"));
            destList.Items.Add(new ListItem("Add Video"));
            destList.SelectedIndexChanged += new EventHandler(OnIndexChanged);
            Controls.Add(destList);

            Controls.Add(new LiteralControl("<br/>"));
            
            // create and add the button - assign the click event to do our work
            submitButton = new Button();
            submitButton.Text = "Login";
            submitButton.Click += new EventHandler(OnAuthenticated);
            Controls.Add(submitButton);

            // Mark as true; this is used to check to see if our child controls exist later in the belly of the Render method.
            ChildControlsCreated = true;
        }
#endregion

        /// <summary>
        /// This method implements each dictionary key that can later be compared to in the method OnAuthenticated and checked against
        /// the list; based on its index position, it will direct the user to a certain page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnIndexChanged(object sender, EventArgs e)
        {
            string chosenDestination = destList.SelectedItem.Text;
            switch (chosenDestination)
            {
                case "Admin Dashboard":
                    this.Destination = dictionaryDestinations[chosenDestination];
                    break;
                case "Add News":
                    this.Destination = dictionaryDestinations[chosenDestination];
                    break;
                case "Add Photos":
                    this.Destination = dictionaryDestinations[chosenDestination];
                    break;
                case "Add Video":
                    this.Destination = dictionaryDestinations[chosenDestination];
                    break;
                case "Add Audio":
                    this.Destination = dictionaryDestinations[chosenDestination];
                    break;
                default:
                    this.Destination = dictionaryDestinations["Admin Dashboard"];
                    break;
            }
        }
    }
}
