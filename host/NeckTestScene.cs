// Scene 2, the neck test scene: GameManagerNecker with its OnGUI debug menu, three balls
// (Rigidbody, ClampVelocity), the wall and net sets, and two necks: each a LlamaNeck with its
// physics nodes (root, a middle joint, the head) joined by two CapsuleFollower segments, and the
// model rig whose neck bones follow them.
using System;
using System.Text;
using UnityEngine;

namespace Host
{
    public static class NeckTestScene
    {
        public static GameObject Build(Player player)
        {
            GameObject root = Kit.Obj("NeckTestScene", (Transform)null);
            root.SetActive(false);

            GameObject floor, walls, net;
            Kit.TestPitch(root, out floor, out walls, out net);

            GameObject[] balls = new GameObject[3];
            for (int i = 0; i < balls.Length; i++) balls[i] = Kit.Obj("Ball" + (i + 1), root, typeof(SphereCollider), typeof(Rigidbody), typeof(ClampVelocity));

            LlamaNeck[] necks = { Neck(root, 0, -4), Neck(root, 1, 4) };

            GameManagerNecker gm = Kit.Add<GameManagerNecker>(Kit.Obj("GameManagerNecker", root));
            gm.testBall = balls;
            gm.wallSet = walls;
            gm.netSet = net;
            gm.startGravity = -10;
            gm.players = necks;

            player.describeScene = () =>
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("gravity " + LlamaTestScene.F(Physics.gravity.y) + ", walls " + LlamaTestScene.OnOff(walls) + ", net " + LlamaTestScene.OnOff(net)
                    + ", balls in play " + Kit.GetField(gm, "ballsActive") + " of " + balls.Length);
                foreach (GameObject b in balls)
                {
                    sb.AppendLine(b.name + ": " + (b.activeSelf ? "position " + b.transform.localPosition : "hidden") + ", max speed " + LlamaTestScene.F(b.GetComponent<ClampVelocity>().maxVelocity));
                }
                foreach (LlamaNeck n in necks)
                {
                    sb.AppendLine(n.name + ": head " + n.headNodePhysics.transform.position + ", reach " + LlamaTestScene.F(Reach(n))
                        + ", bones z " + string.Join(" ", Array.ConvertAll(n.modelNeckParts, m => LlamaTestScene.F(m.transform.localEulerAngles.z))));
                }
                return sb.ToString();
            };
            return root;
        }

        /// <summary>The head's distance from the neck root in XY.</summary>
        public static float Reach(LlamaNeck n)
        {
            Vector3 d = n.headNodePhysics.transform.position - n.rootNodePhysics.transform.position;
            d.z = 0;
            return d.magnitude;
        }

        static LlamaNeck Neck(GameObject root, int playerNo, float x)
        {
            string name = "Neck" + (playerNo + 1);
            LlamaNeck neck = Kit.Add<LlamaNeck>(Kit.Obj(name, root));
            neck.playerNo = playerNo;
            neck.dragScale = 10;

            // The model rig: root, two neck bones, the head.
            GameObject rigRoot = Kit.Obj(name + "RigRoot", root);
            rigRoot.transform.localPosition = new Vector3(x, 1, 0);
            GameObject bone0 = Kit.Obj(name + "Bone0", rigRoot);
            GameObject bone1 = Kit.Obj(name + "Bone1", bone0);
            bone1.transform.localPosition = new Vector3(0, 0.75f, 0);
            GameObject rigHead = Kit.Obj(name + "RigHead", bone1);
            rigHead.transform.localPosition = new Vector3(0, 0.75f, 0);

            // The physics neck: kinematic root and middle joint, the dragged head, and the segments
            // between them (made after the head so that they follow it in the same frame).
            GameObject pRoot = Kit.Obj(name + "Root", root, typeof(Rigidbody));
            pRoot.GetComponent<Rigidbody>().isKinematic = true;
            GameObject mid = Kit.Obj(name + "Mid", root, typeof(Rigidbody), typeof(SphereCollider));
            mid.GetComponent<Rigidbody>().isKinematic = true;
            mid.transform.localPosition = new Vector3(x, 1.75f, 0);
            GameObject head = Kit.Obj(name + "Head", root, typeof(Rigidbody), typeof(SphereCollider));
            head.transform.localPosition = new Vector3(x, 2.5f, 0);

            neck.rootPosOnRig = rigRoot;
            neck.headPosOnRig = rigHead;
            neck.rootNodePhysics = pRoot;
            neck.headNodePhysics = head;
            neck.neckParts = new[] { Segment(name + "Seg0", root, pRoot, mid), Segment(name + "Seg1", root, mid, head) };
            neck.modelNeckParts = new[] { bone0, bone1 };
            return neck;
        }

        static GameObject Segment(string name, GameObject root, GameObject from, GameObject to)
        {
            GameObject go = Kit.Obj(name, root, typeof(Rigidbody), typeof(CapsuleCollider), typeof(CapsuleFollower));
            go.GetComponent<Rigidbody>().isKinematic = true;
            go.GetComponent<CapsuleFollower>().roots = new[] { from, to };
            return go;
        }
    }
}
