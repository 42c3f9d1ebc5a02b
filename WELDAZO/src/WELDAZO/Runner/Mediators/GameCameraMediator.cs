/*
 * Turns gameplay signals into camera view calls. It sets the update mode: start when the start
 * place is created, lerp on game start, run on run start. Background scrolling is switched on for
 * start and continue, and off for init, end of run and crash. The speed factor is copied from the
 * speed controller. Stumbles, crashes and landings shake the camera. Splash effects turn on for
 * continue, flying and protected crash, and all three are turned off when the run stops.
 */
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    public class GameCameraMediator : Mediator
    {
        [Inject]
        public GameCameraView View { get; set; }

        [Inject]
        public CameraSuperballSignal CameraSuperballSignal { get; set; }

        [Inject]
        public CameraTunnelSignal CameraTunnelSignal { get; set; }

        [Inject]
        public InitializeCameraSignal InitSignal { get; set; }

        [Inject]
        public SwitchScooterSignal SwitchScooterSignal { get; set; }

        [Inject]
        public SwitchToFlyingSignal SwitchToFlying { get; set; }

        [Inject]
        public SpeedChangedSignal SpeedChangedSignal { get; set; }
        
        [Inject]
        public ISpeedController SpeedController { get; set; }

        [Inject]
        public PlayerStumbleSignal PlayerStumbleSignal { get; set; }

        [Inject]
        public PlayerCrashSignal PlayerCrashSignal { get; set; }

        [Inject]
        public ProtectedCrashSignal ProtectedCrashSignal { get; set; }

        [Inject]
        public CreateStartPlaceSignal CreatestartPlaceSignal { private get; set; }

        [Inject]
        public StartRunSignal StartRunSignal { get; set; }

        [Inject]
        public StartGameSignal StartGameSignal { private get; set; }

        [Inject]
        public UpdatePlayerCameraSignal UpdateCameraSignal { private get; set; }

        [Inject]
        public EndRunSignal EndRunSignal { private get; set; }

        [Inject]
        public ContinueGameSignal ContinueGameSignal { private get; set; }

        [Inject]
        public StopRunSignal StopRunSignal { private get; set; }

        public override void OnRegister()
        {
            // Each of the sixteen listeners added here has a matching removal in OnRemove. A new
            // signal needs both an add and a remove, or the listener outlives the mediator.
            CameraTunnelSignal.AddListener(OnCameraTunnelSignal);
            SwitchScooterSignal.AddListener(OnSwitchScooter);
            InitSignal.AddListener(OnInitSignal);
            SpeedChangedSignal.AddListener(OnSwitchSpeed);
            PlayerStumbleSignal.AddListener(OnStumble);
			PlayerCrashSignal.AddListener(OnPlayerCrash);
            // The view's own methods are attached directly for camera updates and start mode, so
            // no mediator logic runs between the signal and the view.
            UpdateCameraSignal.AddListener(View.UpdateView);
            CreatestartPlaceSignal.AddListener(View.SetUpdateModeStart);
            StartGameSignal.AddListener(OnStartGameSignal);
            StartRunSignal.AddListener(OnStartRun);
            EndRunSignal.AddListener(OnEndRun);
            ContinueGameSignal.AddListener(OnContinueRun);
            StopRunSignal.AddListener(OnStopRun);
			SwitchToFlying.AddListener(OnSwitchToSuperman);
			ProtectedCrashSignal.AddListener(OnProtectedCrash);
			CameraSuperballSignal.AddListener(OnCamerSuperBall);
        }

        public override void OnRemove()
        {
            CameraTunnelSignal.RemoveListener(OnCameraTunnelSignal);
            InitSignal.RemoveListener(OnInitSignal);
            SwitchScooterSignal.RemoveListener(OnSwitchScooter);
            SpeedChangedSignal.RemoveListener(OnSwitchSpeed);
            PlayerStumbleSignal.RemoveListener(OnStumble);
			PlayerCrashSignal.RemoveListener(OnPlayerCrash);
            UpdateCameraSignal.RemoveListener(View.UpdateView);
            CreatestartPlaceSignal.RemoveListener(View.SetUpdateModeStart);
            StartGameSignal.RemoveListener(OnStartGameSignal);
            StartRunSignal.RemoveListener(OnStartRun);
            EndRunSignal.RemoveListener(OnEndRun);
            ContinueGameSignal.RemoveListener(OnContinueRun);
            StopRunSignal.RemoveListener(OnStopRun);
            SwitchToFlying.RemoveListener(OnSwitchToSuperman);
			ProtectedCrashSignal.RemoveListener(OnProtectedCrash);
			CameraSuperballSignal.RemoveListener(OnCamerSuperBall);
        }

        void OnStopRun()
        {
            // All three splash effects that other handlers switch on are switched off here, so
            // none carries over into the next run.
            View.SwitchSplashFX("ContinueSplash", false);
            View.SwitchSplashFX("SupermanSplash", false);
            View.SwitchSplashFX("ProtectedCrashSplash", false);
        }

        private void OnStartGameSignal(bool skipParkour)
        {
            // The skipParkour flag is ignored; every game start switches the camera to lerp mode.
            View.SetUpdateModeLerp();
        }

        private void OnCamerSuperBall(CameraCollisionParams parameters)
        {
            View.SetFlying(parameters.Enter);       
        }

        private void OnCameraTunnelSignal(CameraCollisionParams value)
        {
            View.OnTunnelCollision(value.Enter);
        }

        private void OnSwitchScooter(bool enable)
        {
            View.SetScooter(enable);
            
        }

        private void OnInitSignal()
        {
            // The camera is reset and the background stopped, so a new run starts from a still
            // scene.
            View.ResetCamera();
            View.BackGroundSwitch = false;
        }

        void OnContinueRun()
        {
            View.BackGroundSwitch = true;
            // Continuing restarts the background scroll and plays the continue splash.
            View.SwitchSplashFX("ContinueSplash", true);
        }

        void OnStartRun()
        {
            View.SetUpdateModeRun();
            View.BackGroundSwitch = true;
        }

        void OnEndRun()
        {
            View.BackGroundSwitch = false;
        }

		void OnSwitchToSuperman(bool enable)
		{
			// The landing shake plays only when flying ends. The splash below is switched on for
			// both entering and leaving flight.
			if (!enable) 
				View.ShakeCamera(Assets.Scripts.Views.Enums.CameraShakeType.Landing);

			View.SwitchSplashFX ("SupermanSplash", true);
		}

		void OnSwitchSpeed()
		{
			// The signal carries no value, so the current factor is read from the speed
			// controller.
			View.BackGroundSpeed = SpeedController.CurrentSpeedFactor;
		}

        void OnStumble(PlayerCollisionParams.StumbleType collideParams, string stumbleName)
        {
            // SkipOver stumbles leave the camera still; every other stumble type shakes it.
            if (collideParams != PlayerCollisionParams.StumbleType.SkipOver)
            {
                View.ShakeCamera(Assets.Scripts.Views.Enums.CameraShakeType.Stumble);
            }
        }

        void OnProtectedCrash()
        {
            // A protected crash shakes like a real crash but keeps the background scrolling and
            // adds a splash.
            View.ShakeCamera(Assets.Scripts.Views.Enums.CameraShakeType.FullColliding);
            View.SwitchSplashFX("ProtectedCrashSplash", true);
        }

        void OnPlayerCrash(PlayerCollisionParams.CrashType crashType)
        {
            View.ShakeCamera(Assets.Scripts.Views.Enums.CameraShakeType.FullColliding);
            // Only an unprotected crash stops the background scroll, and the crash type does not
            // change the shake.
            View.BackGroundSwitch = false;
        }
    }
}
