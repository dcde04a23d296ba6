using UnityEngine;
using UnityEngine.UI;

namespace SolleLor
{
	/**
	 * @class Dialog
	 * @extends MonoBehavior
	 * @desc Generic dialog. Is created by {@see DialogManager::ShowDialog}
	*/
	public class Dialog : MonoBehaviour
	{
		/**
		 * @desc Delegate for dialog buttons
		 * @memberof Dialog
		*/
		public delegate void DialogButtonHandler (Dialog dialog = null);

		/**
		 * @desc Title text component
		 * @memberof Dialog
		*/
		public Text titleTF;
		/**
		 * @desc Description text component
		 * @memberof Dialog
		*/
		public Text descriptionTF;

		//Buttons and texts
		/**
		 * @desc Close button component
		 * @memberof Dialog
		*/
		public Button closeButton;
		/**
		 * @desc Big button component
		 * @memberof Dialog
		*/
		public Button bigButton;
		/**
		 * @desc Red button component
		 * @memberof Dialog
		*/
		public Button redButton;
		/**
		 * @desc Green button component
		 * @memberof Dialog
		*/
		public Button greenButton;
		/**
		 * @desc Big button text component
		 * @memberof Dialog
		*/
		public Text bigButtonTF;
		/**
		 * @desc Red button text component
		 * @memberof Dialog
		*/
		public Text redButtonTF;
		/**
		 * @desc Green button text component
		 * @memberof Dialog
		*/
		public Text greenButtonTF;

		/**
		 * @desc Special component for header with coins image
		 * @memberof Dialog
		*/
		public Image defaultTitle;

		/**
		 * @desc Reference dark background component
		 * @memberof Dialog
		*/
		public Image darkBg;

	    /**
		 * @desc Close action handler
		 * @memberof Dialog
		*/
	    public DialogButtonHandler OnCloseButtonHandler { get; set; }
	    /**
		 * @desc Big button handler
		 * @memberof Dialog
		*/
        public DialogButtonHandler OnActionButtonHandler { get; set; }
	    /**
		 * @desc Red button handler
		 * @memberof Dialog
		*/
        public DialogButtonHandler OnRedButtonHandler { get; set; }
	    /**
		 * @desc Green button handler
		 * @memberof Dialog
		*/
        public DialogButtonHandler OnGreenButtonHandler { get; set; }

	    /**
		 * @desc Dialog type
		 * @memberof Dialog
		*/
        public DialogManager.DialogType Type { get; set; }

	    /**
		 * @desc Title setter
		 * @memberof Dialog
		*/
		public void SetTitle (string val)
		{
			titleTF.text = val;
			// The coin header image is shown only when the title is empty.
			defaultTitle.gameObject.SetActive (val == string.Empty);
		}
	    /**
		 * @desc Description setter
		 * @memberof Dialog
		*/
	    public void SetDescription(string val)
	    {
	        descriptionTF.text = val;
	    }
	    /**
		 * @desc Big button text setter
		 * @memberof Dialog
		*/
        public void SetBigButtonText(string val)
	    {
	        bigButtonTF.text = val;
	    }
	    /**
		 * @desc Red button text setter
		 * @memberof Dialog
		*/
        public void SetRedButtonText(string val)
	    {
	        redButtonTF.text = val;
	    }
	    /**
		 * @desc Green button text setter
		 * @memberof Dialog
		*/
        public void SetGreenButtonText(string val)
	    {
	        greenButtonTF.text = val;
	    }

	    /**
		 * @desc Dispose listeners
		 * @ignore
		 * @memberof Dialog
		*/
		private void OnDestroy ()
		{
			// Handlers are dropped on destroy so the dialog holds no references to callbacks.
			OnCloseButtonHandler = null;
			OnActionButtonHandler = null;
            OnRedButtonHandler = null;
            OnGreenButtonHandler = null;
		}

	    /**
		 * @desc Close button handler
		 * @memberof Dialog
		*/
		public void OnCloseButton ()
		{
			if (OnCloseButtonHandler != null)
			{
				OnCloseButtonHandler (this);
			}

			AudioManager.Instance.PlayButtonTap ();
		}

	    /**
		 * @desc Big button handler
		 * @memberof Dialog
		*/
		public void OnActionButton ()
		{
	        // The dialog is closed before the action runs. An action that opens another window
	        // therefore does so after this dialog has started hiding.
	        if (OnCloseButtonHandler != null)
	        {
	            OnCloseButtonHandler(this);
	        }

            if (OnActionButtonHandler != null)
            {
                OnActionButtonHandler(this);
            }

			AudioManager.Instance.PlayButtonTap ();
		}

	    /**
		 * @desc Red button handler
		 * @memberof Dialog
		*/
        public void OnRedButton()
        {
            if (OnCloseButtonHandler != null)
            {
                OnCloseButtonHandler(this);
            }

            if (OnRedButtonHandler != null)
            {
                OnRedButtonHandler(this);
            }

            AudioManager.Instance.PlayButtonTap();
        }

	    /**
		 * @desc Green button handler
		 * @memberof Dialog
		*/
        public void OnGreenButton()
        {
            if (OnCloseButtonHandler != null)
            {
                OnCloseButtonHandler(this);
            }

            if (OnGreenButtonHandler != null)
            {
                OnGreenButtonHandler(this);
            }

            AudioManager.Instance.PlayButtonTap();
        }
	}
}
