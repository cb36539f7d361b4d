// Stand-in for the game's script-hook API: ped tasks (TaskInvoker, TaskSequence). Tasks finish after a short stretch of game time.
using System;
using GTA.Math;

namespace GTA
{
    public sealed class TaskInvoker
    {
        private readonly Ped ped;
        private readonly TaskSequence sequence;

        internal TaskInvoker(Ped ped) { this.ped = ped; }
        internal TaskInvoker(TaskSequence sequence) { this.sequence = sequence; }

        /// <summary>Starts a task on the ped (done runs when it ends), or adds it as a step of the sequence.</summary>
        private void Do(int ms, Action<Row> done, string name = null)
        {
            if (sequence != null) State.AddStep(sequence.Handle, done);
            else State.StartTask(ped?.Row, ms, done, name);
        }

        public void ClearAll() => State.ClearTasks(ped?.Row);
        public void ClearAllImmediately() => State.ClearTasks(ped?.Row);

        public void GoTo(Vector3 position, int timeout = -1) => Do(State.MoveMs, p => State.MoveTo(p, position));
        public void RunTo(Vector3 position, bool ignorePaths = false, int timeout = -1) => Do(State.MoveMs, p => State.MoveTo(p, position));
        public void GoStraightTo(Vector3 position, int timeout = -1, float targetHeading = 0f, float distanceToSlide = 0f) =>
            Do(State.MoveMs, p => State.MoveTo(p, position, targetHeading), "SCRIPT_TASK_GO_STRAIGHT_TO_COORD");

        public void DriveTo(Vehicle vehicle, Vector3 destination, float radius, float speed, DrivingStyle style = DrivingStyle.Normal) =>
            Do(State.MoveMs, p => State.Drive(p, vehicle?.Handle ?? p.Vehicle, destination), "SCRIPT_TASK_VEHICLE_DRIVE_TO_COORD");

        public void EnterVehicle(Vehicle vehicle, VehicleSeat seat = VehicleSeat.Driver, int timeout = -1, float speed = 1f, EnterVehicleFlags flag = EnterVehicleFlags.None)
        {
            Do(State.MoveMs, p => State.PutIntoVehicle(p, vehicle?.Row, (int)seat), "SCRIPT_TASK_ENTER_VEHICLE");
            if (sequence == null) ped?.Row?.Set("Entering", vehicle?.Handle ?? 0);
        }

        public void LeaveVehicle(LeaveVehicleFlags flags = LeaveVehicleFlags.None) => Do(State.MoveMs / 2, State.LeaveVehicle, "SCRIPT_TASK_LEAVE_ANY_VEHICLE");

        public void TurnTo(Entity target, int duration = -1) =>
            Do(500, p => { Row t = target?.Row; if (t != null) p.Rotation = new Vector3(p.Rotation.X, p.Rotation.Y, State.HeadingTo(p.Position, t.Position)); });

        /// <summary>
        /// LookAt does nothing in this stub, unlike ScriptHookVDotNet, which gives the ped a task
        /// to look at the point.
        /// </summary>
        public void LookAt(Vector3 position, int duration = -1) { }
        /// <summary>
        /// These three queue a zero-length task that changes nothing. ScriptHookVDotNet gives the
        /// ped a combat, guard or scenario task instead.
        /// </summary>
        public void FightAgainst(Ped target, int duration = -1) => Do(0, null);
        public void GuardCurrentPosition() => Do(0, null);
        public void StartScenario(string name, float heading) => Do(0, null);

        public void PlayAnimation(string animDict, string animName, float blendInSpeed, float blendOutSpeed, int duration, AnimationFlags flags, float playbackRate)
        {
            if (sequence != null) { Do(0, p => State.PlayAnim(p, animDict, animName)); return; }
            State.PlayAnim(ped?.Row, animDict, animName);
        }

        public void PerformSequence(TaskSequence sequence)
        {
            if (sequence == null) return;
            State.PerformSequence(ped?.Row, sequence.Handle);
        }
    }

    public sealed class TaskSequence : IDisposable
    {
        public TaskSequence()
        {
            Handle = State.CreateSequence();
            AddTask = new TaskInvoker(this);
        }

        public int Handle { get; }
        public TaskInvoker AddTask { get; }

        /// <summary>
        /// Close and Dispose do nothing here. In ScriptHookVDotNet, Close closes the sequence
        /// before it is performed, and Dispose clears it.
        /// </summary>
        public void Close(bool repeat = false) { }

        public void Dispose() { }
    }
}
