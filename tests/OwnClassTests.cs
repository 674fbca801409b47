// Rules of the project's own helper classes that the jobs rest on.
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class OwnClassTests
    {
        [Fact]
        public void FindChildRecursivelySearchesDepthFirstAndReturnsNullWhenAbsent()
        {
            // Every test calls Fresh.Start(1) before it builds its own hierarchy with Kit.
            Fresh.Start(1);
            GameObject rig = Kit.Obj("Rig", (Transform)null);
            GameObject body = Kit.Obj("Body", rig);
            GameObject neck = Kit.Obj("Neck_Control", Kit.Obj("Spine", body));
            // A second Neck_Control sits directly under Rig, after Body. The expected match is
            // still the one under Body/Spine, so the search goes down the first branch before it
            // looks at later siblings.
            Kit.Obj("Neck_Control", rig);
            Assert.Same(neck.transform, Global.FindChildRecursively(rig.transform, "Neck_Control"));
            // A name found nowhere in the tree gives null.
            Assert.Null(Global.FindChildRecursively(rig.transform, "Tail"));
        }

        [Fact]
        public void AnimatorHasParameterLooksThroughTheControllersParameters()
        {
            Fresh.Start(1);
            // Controller "c" declares only the parameter "Show", so the lookup for "Hide" must
            // fail.
            Animator a = Kit.Anim(Kit.Obj("Screen", (Transform)null), Kit.Controller("c", new[] { "Show" }, Kit.State("Idle")));
            Assert.True(Global.AnimatorHasParameter(a, "Show"));
            Assert.False(Global.AnimatorHasParameter(a, "Hide"));
        }

        [Fact]
        public void SetCostumeWearsEachItemOnItsNodeAndReplacesOrClearsTheWornSet()
        {
            Fresh.Start(1);
            GameObject rig = Kit.Obj("Rig", (Transform)null);
            CostumeManager cm = Kit.Add<CostumeManager>(rig);
            // Nodes are ordered Head, Neck, Body: an ETN_HEAD item ends up under targetNodes[0]
            // and an ETN_NECK item under targetNodes[1].
            cm.targetNodes = new[] { Kit.Obj("Head", rig).transform, Kit.Obj("Neck", rig).transform, Kit.Obj("Body", rig).transform };
            CostumeSet hat = Costume("Hat", CostumeManager.eTargetNode.ETN_HEAD);
            CostumeItem piece = hat.items[0];
            cm.SetCostume(hat);
            Assert.Same(cm.targetNodes[0], piece.transform.parent);
            CostumeSet scarf = Costume("Scarf", CostumeManager.eTargetNode.ETN_NECK);
            cm.SetCostume(scarf);
            // After one engine step, both the replaced set and its piece compare equal to null,
            // and the neck node holds just one child, the scarf's piece.
            Engine.Step(0.02f);
            Assert.True(hat == null && piece == null);
            Assert.Equal(1, cm.targetNodes[1].childCount);
            // Passing null clears the worn set: after a step the neck node has no children.
            cm.SetCostume(null);
            Engine.Step(0.02f);
            Assert.Equal(0, cm.targetNodes[1].childCount);
        }

        /// <summary>
        /// Builds a root CostumeSet with one child CostumeItem aimed at the given node.
        /// </summary>
        static CostumeSet Costume(string name, CostumeManager.eTargetNode node)
        {
            GameObject set = Kit.Obj(name, (Transform)null, typeof(CostumeSet));
            Kit.Add<CostumeItem>(Kit.Obj(name + "Piece", set)).targetNode = node;
            return set.GetComponent<CostumeSet>();
        }
    }
}
