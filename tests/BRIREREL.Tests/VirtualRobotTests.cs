using System.Collections.Generic;
using Base.CONTROL;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J69: the simulator's controller (UnRealController) and its virtual robot. The robot is
    /// an object of the "Unreal Tournament" scene, which is not written: here it is made from its
    /// placeholder, as the scene would hold it.</summary>
    public class VirtualRobotTests : StandInTest
    {
        private static UnRealController MakeController()
        {
            // The first controller made keeps the place; one left by an earlier test may hold it.
            new GameObject("Control").AddComponent<UnRealController>();
            return (UnRealController)UnRealController.Instance;
        }

        [Fact]
        public void J69_the_simulator_controller_finds_its_robot_and_maps_controls_and_robot_events()
        {
            var control = MakeController();
            var robot = Object.Instantiate(Resources.Load<GameObject>("VirtualRobot"));
            robot.name = "VirtualRobot";
            robot.tag = "VirtualRobot";
            control.CreateConnect("VirtualRobot", "none");
            Assert.False(control.IsConnect());
            Assert.True(Host.RunUntil(control.IsConnect, 60));

            var hp = new List<object>();
            var shots = new List<object>();
            control.AddListener(BRIRERELKeys.BATTLE_ROBOT_CURR_HP, args => hp.Add(args[0]), this);
            control.AddListener(BRIRERELKeys.BATTLE_BULLET_HOLE, args => shots.Add(args[0]), this);
            control.SendFire(1);
            control.SendKill();
            control.SendFire(1);
            control.SetRobotState(default(RobotState));
            Assert.Equal(new object[] { 0f, 800f }, hp);
            Assert.Single(shots);

            object available = null;
            control.GetAvailableValue(BRIRERELKeys.HP, value => available = value[0]);
            Assert.Equal(800f, available);
            control.SendBattleBegin(2, 9);
            Assert.Equal("Robot-9", robot.name);
            Assert.Equal(1, robot.GetComponent<VirtualRobot>().TeamID);
        }

        [Fact]
        public void Without_the_Unreal_Tournament_scene_the_simulator_loads_it_empty_and_stays_unconnected()
        {
            var control = MakeController();
            control.CreateConnect("VirtualRobot", "Unreal Tournament");
            Host.Run(0.5);
            Assert.True(SceneManager.GetSceneByName("Unreal Tournament").isLoaded);
            Assert.False(control.IsConnect());
            // Calls that check for the robot are dropped while it is missing.
            control.SendFire(1);
            control.SendUnderpanStop();
            Assert.False(control.IsConnect());
        }
    }
}
