/*
 * Drives a sliding popup that shows a mission description, then a completed or failed title, and
 * finally a reward summary with a button. initInfo fills both text boxes and hides the popup and
 * reward button. showMission and showCompleteOrFailed choose the visible text box, play a sound
 * and slide in, closing again after two seconds. showCompleteSummary stays open and wires the
 * reward button, which emits on rewardTap, runs the caller's action and flies coins toward a
 * target position.
 */
using System;
using Assets.Code.Screens.Coins;
using Assets.Code.Sounds;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Endless {
	public class MissionPopup : MonoBehaviour {
		[SerializeField] private DOTweenAnimation popupAnimation;
		[SerializeField] private Text 			descriptionText;
		[SerializeField] private Text 			descriptionTextIngame;
		[SerializeField] private GameObject 	completedGO;
		[SerializeField] private GameObject 	failedGO;
		[SerializeField] private GameObject 	coinParent;
		[SerializeField] private UIClickForwarder rewardButton;
		[SerializeField] private DOTweenAnimation rewardButtonAnim;

		[SerializeField] private CoinPool coinPool;
		[SerializeField] private ParticleSystem flashParticles;

		[SerializeField] private Sounds.SoundInfo slidingOut;
		[SerializeField] private Sounds.SoundInfo slidingIn;
		[SerializeField] private Sounds.SoundInfo slidingInWithReward;

		/// <summary>
		/// Emits REWARD once per summary, when its reward button is first clicked.
		/// </summary>
		public IObservable<AE_RaceEndTap.ButtonTap> rewardTap => _rewardTap;
		private readonly Subject<AE_RaceEndTap.ButtonTap> _rewardTap = new Subject<AE_RaceEndTap.ButtonTap>();
		private ISubscription rewardSubscription = Subscription.empty;

		public void initInfo(
			string description,
			uint reward
		) {
			descriptionText.text = description;
			descriptionTextIngame.text = description;
			// Both start hidden; show() reactivates the popup and showCompleteSummary the button.
			popupAnimation.gameObject.SetActive(false);
			rewardButton.gameObject.SetActive(false);
		}

		public void showMission() {
			slidingIn.playIfSet();
			setTextboxes(true);
			completedGO.SetActive(false);
			failedGO.SetActive(false);
			show();
		}

		public void showCompleteOrFailed(bool completed) {
			(completed ? slidingInWithReward : slidingIn).playIfSet();
			setTextboxes(false);
			showCompleteTitle(completed);
			show();
		}

		public void showCompleteSummary(
			Vector3 coinTargetPos, Action onRewardButtonPressed
		) {
			// The playing sound, if one is set, is marked to survive a scene load.
			slidingInWithReward.playIfSet().tap(a => a.dontDestroyOnLoad());
			// No auto-close here, so the summary stays up until hide() is called.
			show(false);
			setTextboxes(false);
			showCompleteTitle(true);
			rewardState = RewardState.NotTaken;
			rewardButtonAnim.DORestart();
			rewardButton.gameObject.SetActive(true);
			// One summary's reward at a time: an earlier summary's tap handler would pay its own reward.
			rewardSubscription.unsubscribe();
			rewardSubscription = rewardButton.onClick.subscribe(_ => {
				// Later clicks do nothing until the next showCompleteSummary resets rewardState to
				// NotTaken.
				if (rewardState == RewardState.Taken) return;
				_rewardTap.push(AE_RaceEndTap.ButtonTap.REWARD);
				onRewardButtonPressed();
				rewardState = RewardState.Taken;
				CoinTransferAnimation.spawnNewCoins(
					coinTransferAmount, coinTransferDuration.second(), coinParent.transform, coinPool.pool,
					() => coinTargetPos
				);
				// The button slides back after the same 4 seconds the coins take to fly.
				ASync.WithDelay(coinTransferDuration, () => rewardButtonAnim.DOPlayBackwards());
				flashParticles.Play();
			});
		}
		
		/// <summary>
		/// Each call with closeWithDelay schedules its own hide and sliding-out sound two seconds
		/// later.
		/// </summary>
		private void show(bool closeWithDelay = true) {
			popupAnimation.gameObject.SetActive(true);
			popupAnimation.DORestart();
			popupAnimation.DOPlay();
			if (closeWithDelay)
				ASync.WithDelay(2f, ()
					=> {
					hide();
					slidingOut.playIfSet();
				}
				);
		}

		public void hide() {
			popupAnimation.DOPlayBackwards();
		}

		private void showCompleteTitle(bool complete) {
			completedGO.SetActive(complete);
			failedGO.SetActive(!complete);
		}

		/// <summary>
		/// true shows only the in-game text box, false only the other one.
		/// </summary>
		private void setTextboxes(bool inGame) {
			descriptionText.gameObject.SetActive(!inGame);
			descriptionTextIngame.gameObject.SetActive(inGame);
		}

		enum RewardState {
			NotTaken, Taken
		}
		private RewardState rewardState = RewardState.NotTaken;

		/// <summary>
		/// Seconds for the coin flight, also used as the delay before the button retracts.
		/// </summary>
		private float  coinTransferDuration = 4f;
		private int    coinTransferAmount   = 15;
	}
}
