// Scene 1, the llama test scene: the GameManager with its OnGUI debug menu, two llamas
// (LlamaController on keys P1_L/P1_R and P2_R/P2_L, an animator whose Idle state carries IdleState),
// the TestBall inside the play-area trigger, the floor (tagged "Floor"), and the wall and net sets.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Host
{
    public static class LlamaTestScene
    {
        public static readonly string[] AnimStates = { "Idle", "RearSingleKick", "ForwardSingleKick", "RearBent_Frame", "ForwardBent_Frame", "DoubleBent_Frame" };

        public static GameObject Build(Player player)
        {
            GameObject root = Kit.Obj("LlamaTestScene", (Transform)null);
            root.SetActive(false);

            GameObject floor, walls, net;
            Kit.TestPitch(root, out floor, out walls, out net);

            GameObject area = Kit.Obj("PlayArea", root, typeof(BoxCollider));
            area.GetComponent<BoxCollider>().isTrigger = true;
            area.GetComponent<BoxCollider>().size = new Vector3(20, 20, 2);
            area.transform.localPosition = new Vector3(0, 9.5f, 0);

            GameObject ball = Kit.Obj("Ball", root, typeof(SphereCollider), typeof(Rigidbody), typeof(ClampVelocity), typeof(TestBall));
            ball.transform.localPosition = new Vector3(0, 5, 0);

            RuntimeAnimatorController controller = LlamaAnimator();
            GameObject[] llamas =
            {
                Llama("Llama1", root, 0, new Vector3(-4, 0.5f, 0), Quaternion.identity, controller),
                Llama("Llama2", root, 1, new Vector3(4, 0.5f, 0), Quaternion.Euler(0, 180, 0), controller),
            };
            FloorContact contact = Kit.Add<FloorContact>(floor);
            contact.bodies = Array.ConvertAll(llamas, l => l.GetComponent<Rigidbody>());

            GameManager gm = Kit.Add<GameManager>(Kit.Obj("GameManager", root));
            gm.players = llamas;
            gm.testBall = ball;
            gm.wallSet = walls;
            gm.netSet = net;
            gm.startGravity = -20;

            player.describeScene = () =>
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("gravity " + F(Physics.gravity.y) + ", walls " + OnOff(walls) + ", net " + OnOff(net));
                foreach (GameObject l in llamas)
                {
                    Rigidbody rb = l.GetComponent<Rigidbody>();
                    sb.AppendLine(l.name + ": " + Kit.GetField(l.GetComponent<LlamaController>(), "state") + ", anim " + AnimState(l.GetComponent<Animator>())
                        + ", " + (contact.Resting(rb) ? "on the floor" : "in the air") + ", velocity " + rb.velocity + ", tilt " + F(l.transform.eulerAngles.z));
                }
                sb.AppendLine("Ball: position " + ball.transform.localPosition + ", velocity " + ball.GetComponent<Rigidbody>().velocity + ", max speed " + F(ball.GetComponent<ClampVelocity>().maxVelocity));
                return sb.ToString();
            };
            return root;
        }

        /// <summary>The llama's poses: kicks play and return to Idle, charges hold their bent frame.</summary>
        static RuntimeAnimatorController LlamaAnimator()
        {
            AnimatorState idle = Kit.State("Idle", 1f);
            idle.loop = true;
            idle.behaviours.Add(ScriptableObject.CreateInstance<IdleState>());
            RuntimeAnimatorController c = Kit.Controller("Llama", new[] { "Idle" }, idle,
                Kit.State("RearSingleKick", 0.5f, null, "Idle"), Kit.State("ForwardSingleKick", 0.5f, null, "Idle"),
                Kit.State("RearBent_Frame", 1f), Kit.State("ForwardBent_Frame", 1f), Kit.State("DoubleBent_Frame", 1f));
            c.parameters[0].type = AnimatorControllerParameterType.Bool;
            return c;
        }

        static GameObject Llama(string name, GameObject root, int playerNo, Vector3 position, Quaternion rotation, RuntimeAnimatorController controller)
        {
            GameObject go = Kit.Obj(name, root, typeof(BoxCollider), typeof(Rigidbody));
            go.transform.localPosition = position;
            go.transform.localRotation = rotation;
            Kit.Anim(go, controller);
            LlamaController lc = Kit.Add<LlamaController>(go);
            lc.playerNo = playerNo;
            lc.rearPos = Kit.Obj(name + "Rear", go);
            lc.rearPos.transform.localPosition = new Vector3(-0.5f, 0, 0);
            lc.frontPos = Kit.Obj(name + "Front", go);
            lc.frontPos.transform.localPosition = new Vector3(0.5f, 0, 0);
            return go;
        }

        public static string AnimState(Animator a)
        {
            AnimatorStateInfo info = a.GetCurrentAnimatorStateInfo(0);
            return Array.Find(AnimStates, s => info.IsName(s)) ?? "-";
        }

        internal static string F(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
        internal static string OnOff(GameObject go) { return go.activeSelf ? "on" : "off"; }
    }

    /// <summary>
    /// The physics engine's part for bodies on the floor (nothing is simulated): each physics step
    /// it sends OnCollisionStay with the floor to every listed body that rests on it, that is, one
    /// not moving up. A jump or hop lifts a body off; it lands (stops moving up) after the flight
    /// that its upward speed and the gravity give, or at once when the host collides it with the
    /// floor (OnCollisionEnter).
    /// </summary>
    public class FloorContact : MonoBehaviour
    {
        public Rigidbody[] bodies = new Rigidbody[0];
        float[] landAt = new float[0];

        public bool Resting(Rigidbody rb) { return rb.velocity.y <= 0; }

        void FixedUpdate()
        {
            if (landAt.Length != bodies.Length) landAt = new float[bodies.Length];
            for (int i = 0; i < bodies.Length; i++)
            {
                Rigidbody rb = bodies[i];
                if (Resting(rb)) landAt[i] = 0;
                else if (landAt[i] == 0) landAt[i] = Time.time + 2 * rb.velocity.y / Mathf.Max(0.1f, -Physics.gravity.y);
                else if (Time.time >= landAt[i]) Land(rb);
                if (rb.gameObject.activeInHierarchy && Resting(rb))
                    Engine.SendMessage(rb.gameObject, "OnCollisionStay", new Collision(gameObject, -rb.velocity, rb.position, Vector3.up), true);
            }
        }

        void OnCollisionEnter(Collision c)
        {
            if (c.rigidbody != null && Array.IndexOf(bodies, c.rigidbody) >= 0) Land(c.rigidbody);
        }

        static void Land(Rigidbody rb) { if (rb.velocity.y > 0) rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z); }
    }
}
