using UnityEngine;
using Assets.Code.Models;
using Assets.Code.Screens.PlayUI.DrasatorPlayUI;
using com.beltelor.LORVARELGame.Analytics;
using TypeSafe;
using Assets.Code.Screens.enums;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Screens {

	using com.beltelor.LORVARELLib.Reactive;
	using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;

	public abstract class Screen : MonoBehaviour {
		protected IRxVal<WorldModel> selectedWorld;
		protected IObserver<ScreenEvent> eventStream;
		protected LORVARELAnalytics analytics;
		
		[NonSerialized]public IRxRef<BoostType> boostType;

		protected Act<MonoBehaviour> screenAction;
        protected DialogFactory dialogFactory;

		public virtual bool useBackground { get { return true; } }

        /// <summary>
        /// Does screen get stored in previous screens queue
        /// </summary>
		public virtual bool recordInHistory { get { return true; } }

		public virtual void enable(IScreenChangeIntent intent) {
			gameObject.SetActive (true);
			tick ();
		}

		public virtual void disable() {
			gameObject.SetActive (false);
		}

		public virtual void tick() {
		}

		protected virtual void init() {
			screenAction(this);
		}


		/// <summary>
		/// Screen can add some logic to transition to another screen.
		/// It is same as disable function and applies for most of the screens
		/// </summary>
		/// <param name="newScreen">New screen that replaces this</param>
		public virtual bool disable (Screen newScreen)
		{
			// Returns whether this screen should be kept in the back history.
			disable ();
			return recordInHistory;
		}
		public string baseScreenName { get; protected set; }

		public Option<ScreensEnum> screenType { get; private set; }

		public void init(IRxVal<WorldModel> selectedWorld, IObserver<ScreenEvent> eventStream, 
            LORVARELAnalytics analytics, IRxRef<BoostType> boostType, Act<MonoBehaviour> screenAction,
            DialogFactory dialogFactory) {
			// Strips "Screen" and splits camel case, e.g. "PuzzleSolveScreen" becomes "Puzzle
			// Solve".
			baseScreenName = Regex.Replace(GetType().Name.Replace("Screen", ""), "([a-z])([A-Z])", "$1 $2");

			// Empty when the readable name matches no ScreensEnum value; isScreenNameInList then
			// returns false.
			screenType = baseScreenName.parseScreensEnum();

			this.analytics = analytics;
			this.selectedWorld = selectedWorld;
			this.eventStream = eventStream;
			this.boostType = boostType;
			this.screenAction = screenAction;
            this.dialogFactory = dialogFactory;

			// Runs after every field is set, since subclasses and screenAction may use them.
			init();
		}

		protected string nameSuffix = string.Empty;

		/// <summary>
		/// Base name plus nameSuffix, separated by a space only when a suffix is set.
		/// </summary>
		public string analyticsScreenName { 
			get {
					string name = baseScreenName;
					if (nameSuffix != string.Empty)
						name += " " + nameSuffix;
					
					return name;
			}
		}

		public override string ToString() {
			return "Screen["+ analyticsScreenName + "]";
		}

        /// <summary>
        /// Accepts back button click. Acceptance of action is determined in overriden methods
        /// </summary>
        /// <returns>Handle back button click </returns>
        public virtual bool handleBack() {
		    return false;
		}

		public bool isScreenNameInList<C>(C list) where C : IEnumerable<ScreensEnum> {
			// screenType holds at most one value, so this loop runs once or not at all.
			foreach (var se in screenType) {
				return list.Contains(se);
			}

			return false;
		}
	}
}
