using System;

namespace AAW2Pipeline.Moves
{
    /// <summary>
    /// A move. Contains information like sound effect frame number, animation end frame, and the name.
    /// </summary>
    public class Move
    {
        private readonly string displayName, id, receiveId, reversalID, reversalReceiveID;

        private readonly MoveBodyPart bodyPart;
        private readonly MoveCategory category;

        private readonly int
                        animationEndFrame,
                        soundEffectMatSlamFrame,
                        soundEffect1Frame,
                        soundEffect2Frame,
                        soundEffect3Frame,
                        reversalStartFrame,
                        reversalEndFrame,
                        actionStartFrame,
                        actionEndFrame,
                        animationReceiveEndFrame;

        private readonly bool
                        hasImpact,
                        hasRotation;

        private readonly string sponsoredBy;

        /// <summary>
        /// frame is the frame number stored for the event that fired, and wrestlerId is whatever
        /// index the caller passes in.
        /// </summary>
        public delegate void TriggerEvent(int frame, int wrestlerId);

        /// <summary>
        /// Handlers run only when at least one is attached, so firing an event with no subscribers
        /// does nothing.
        /// </summary>
        private void InvokeTriggerEvent(TriggerEvent trigger, int frame, int wrestlerId)
        {
            if (trigger != null)
                trigger(frame, wrestlerId);
        }

        #region Events

        private TriggerEvent animationEnd;
        /// <summary>
        /// The add and remove accessors write to a private delegate field so that ClearEvents can
        /// drop every handler at once.
        /// </summary>
        public event TriggerEvent OnAnimationOver
        {
            add { animationEnd += value; }
            remove { animationEnd -= value; }
        }

        /// <summary>
        /// Invoke's the animation end trigger event
        /// </summary>
        /// <param name="wrestlerId">The index id of the wrestler</param>
        public void InvokeAnimationOver(int wrestlerId)
        {
            // The value passed is the animation end frame, the same number AnimationOverFrame
            // returns.
            this.InvokeTriggerEvent(animationEnd, animationEndFrame, wrestlerId);
        }

        private TriggerEvent soundEffectMatSlam;
        public event TriggerEvent OnSoundEffectMatSlam
        {
            add { soundEffectMatSlam += value; }
            remove { soundEffectMatSlam -= value; }
        }

        /// <summary>
        /// Invoke's the sound effect trigger event
        /// </summary>
        /// <param name="wrestlerId">The index id of the wrestler</param>
        public void InvokeSoundEffectMatSlam(int wrestlerId)
        {
            this.InvokeTriggerEvent(soundEffectMatSlam, soundEffectMatSlamFrame, wrestlerId);
        }

        private TriggerEvent soundEffect1;
        public event TriggerEvent OnSoundEffect1
        {
            add { soundEffect1 += value; }
            remove { soundEffect1 -= value; }
        }

        /// <summary>
        /// Invoke's the sound effect trigger event
        /// </summary>
        /// <param name="wrestlerId">The index id of the wrestler</param>
        public void InvokeSoundEffect1(int wrestlerId)
        {
            this.InvokeTriggerEvent(soundEffect1, soundEffect1Frame, wrestlerId);
        }

        private TriggerEvent soundEffect2;
        public event TriggerEvent OnSoundEffect2
        {
            add { soundEffect2 += value; }
            remove { soundEffect2 -= value; }
        }

        /// <summary>
        /// Invoke's the sound effect trigger event
        /// </summary>
        /// <param name="wrestlerId">The index id of the wrestler</param>
        public void InvokeSoundEffect2(int wrestlerId)
        {
            this.InvokeTriggerEvent(soundEffect2, soundEffect2Frame, wrestlerId);
        }

        private TriggerEvent soundEffect3;
        public event TriggerEvent OnSoundEffect3
        {
            add { soundEffect3 += value; }
            remove { soundEffect3 -= value; }
        }

        /// <summary>
        /// Invoke's the sound effect trigger event
        /// </summary>
        /// <param name="wrestlerId">The index id of the wrestler</param>
        public void InvokeSoundEffect3(int wrestlerId)
        {
            this.InvokeTriggerEvent(soundEffect3, soundEffect3Frame, wrestlerId);
        }

        private TriggerEvent reversalStart;
        public event TriggerEvent OnReversalStart
        {
            add { reversalStart += value; }
            remove { reversalStart -= value; }
        }

        /// <summary>
        /// Invoke's the reversal start trigger event
        /// </summary>
        /// <param name="wrestlerId">The index id of the wrestler</param>
        public void InvokeReversalStart(int wrestlerId)
        {
            this.InvokeTriggerEvent(reversalStart, reversalStartFrame, wrestlerId);
        }

        private TriggerEvent reversalEnd;
        public event TriggerEvent OnReversalEnd
        {
            add { reversalEnd += value; }
            remove { reversalEnd -= value; }
        }

        /// <summary>
        /// Invoke's the reversal end trigger event
        /// </summary>
        /// <param name="wrestlerId">The index id of the wrestler</param>
        public void InvokeReversalEnd(int wrestlerId)
        {
            this.InvokeTriggerEvent(reversalEnd, reversalEndFrame, wrestlerId);
        }

        private TriggerEvent actionStart;
        public event TriggerEvent OnActionStart
        {
            add { actionStart += value; }
            remove { actionStart -= value; }
        }

        /// <summary>
        /// Invoke's the action start trigger event
        /// </summary>
        /// <param name="wrestlerId">The index id of the wrestler</param>
        public void InvokeActionStart(int wrestlerId)
        {
            this.InvokeTriggerEvent(actionStart, actionStartFrame, wrestlerId);
        }

        private TriggerEvent actionEnd;
        public event TriggerEvent OnActionEnd
        {
            add { actionEnd += value; }
            remove { actionEnd -= value; }
        }

        /// <summary>
        /// Invoke's the action end trigger event
        /// </summary>
        /// <param name="wrestlerId">The index id of the wrestler</param>
        public void InvokeActionEnd(int wrestlerId)
        {
            this.InvokeTriggerEvent(actionEnd, actionEndFrame, wrestlerId);
        }

        private TriggerEvent animationReceiveEnd;
        public event TriggerEvent OnAnimationReceiveEnd
        {
            add { animationReceiveEnd += value; }
            remove { animationReceiveEnd -= value; }
        }

        /// <summary>
        /// Invoke's the animation receive end trigger event
        /// </summary>
        /// <param name="wrestlerId">The index id of the wrestler</param>
        public void InvokeAnimationReceiveEnd(int wrestlerId)
        {
            this.InvokeTriggerEvent(animationReceiveEnd, animationReceiveEndFrame, wrestlerId);
        }
        #endregion

        public string DisplayName
        {
            get { return displayName; }
        }

        public string ID
        {
            get { return id; }
        }

        public string ReceiveID
        {
            get { return receiveId; }
        }

        public string ReversalID
        {
            get { return reversalID; }
        }

        public string ReversalReceiveID
        {
            get { return reversalReceiveID; }
        }

        public MoveBodyPart BodyPart
        {
            get { return bodyPart; }
        }

        public MoveCategory Category
        {
            get { return category; }
        }

        public int AnimationOverFrame
        {
            get { return animationEndFrame; }
        }

        public int SoundEffectMatSlamFrame
        {
            get { return soundEffectMatSlamFrame; }
        }

        public int SoundEffect1Frame
        {
            get { return soundEffect1Frame; }
        }

        public int SoundEffect2Frame
        {
            get { return soundEffect2Frame; }
        }

        public int SoundEffect3Frame
        {
            get { return soundEffect3Frame; }
        }
        
        public int ReversalStartFrame
        {
            get { return reversalStartFrame; }
        }

        public int ReversalEndFrame
        {
            get { return reversalEndFrame; }
        }

        public int ActionStartFrame
        {
            get { return actionStartFrame; }
        }

        public int ActionEndFrame
        {
            get { return actionEndFrame; }
        }

        public int AnimationReceiveEndFrame
        {
            get { return animationReceiveEndFrame; }
        }

        public bool HasImpact
        {
            get { return hasImpact; }
        }

        public bool HasRotation
        {
            get { return hasRotation; }
        }
        
        public string SponsoredBy
        {
            get { return sponsoredBy; }
        }

        /// <summary>
        /// Arguments come in the order MovesReader reads them. Display name comes first and the
        /// animation ID second, and ID, which is what the collection lookup uses, returns the
        /// animation ID.
        /// </summary>
        public Move(string name, string animationID, string receiveID, string reversalId, string reversalRecieveId,
           MoveCategory moveCategory, MoveBodyPart moveBodyPart, int animationEndFrame, int soundEffectMatSlamFrame, int soundEffect1Frame,
           int soundEffect2Frame, int soundEffect3Frame, int reversalStartFrame, int reversalEndFrame, int actionStartFrame,
            int actionEndFrame, int animationReceiveEndFrame, bool hasImpact, bool hasRotation, string sponsoredBy)
        {
            this.displayName = name;
            this.id = animationID;
            this.receiveId = receiveID;
            this.reversalID = reversalId;
            this.reversalReceiveID = reversalRecieveId;
            
            this.bodyPart = moveBodyPart;
            this.category = moveCategory;
            
            this.animationEndFrame = animationEndFrame;
            this.soundEffectMatSlamFrame = soundEffectMatSlamFrame;
            this.soundEffect1Frame = soundEffect1Frame;
            this.soundEffect2Frame = soundEffect2Frame;
            this.soundEffect3Frame = soundEffect3Frame;
            this.reversalStartFrame = reversalStartFrame;
            this.reversalEndFrame = reversalEndFrame;
            this.actionStartFrame = actionStartFrame;
            this.actionEndFrame = actionEndFrame;
            this.animationReceiveEndFrame = animationReceiveEndFrame;
            
            this.hasImpact = hasImpact;
            this.hasRotation = hasRotation;
            this.sponsoredBy = sponsoredBy;
        }

        /// <summary>
        /// In order to avoid having the event referencing a move
        /// and prevent the GC from destroying it, we must disconnect
        /// all event delegates when a battle completes
        /// </summary>
        public void ClearEvents()
        {
            // Every handler for all ten events is removed. Any event added later must also be set
            // to null here, or its handlers will outlive the battle.
            animationEnd = soundEffectMatSlam = soundEffect1 = soundEffect2 = soundEffect3 = reversalStart = reversalEnd = actionEnd = actionStart = animationReceiveEnd = null;
        }
    };
}
