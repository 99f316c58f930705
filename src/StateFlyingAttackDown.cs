using UnityEngine;

public class StateFlyingAttackDown : PlayerState 
{
    private Rigidbody rigidBody;
    private float attackTimeLeft;
    private FSMData afterAttackToFlyingStateData;
    /// <summary>
    /// While false, the next FixedUpdate sets the dive speed once.
    /// </summary>
    private bool hasAttacked;

    public float gravityFactor = 1f;
    public float initialVelocityDown = 1.5f;
    public float attackTime = 1;

    public override void Awake()
    {
        base.Awake();
        rigidBody = player.GetComponent<Rigidbody>();
        hasAttacked = false;

        //set the attack time left to the max time
        attackTimeLeft = attackTime;
        afterAttackToFlyingStateData = new FSMData();
    }

    void Update()
    {
        if(inputController.JumpActionPressed)
        {
            player.SetState<StateFlyUp>();
        }
        else if(inputController.AttackActionPressed)
        {
            player.SetState<StateFlyingAttack>();
        }
        else if (inputController.SlideActionPressed)
        {
            //reset attack just in case its still in progress
            hasAttacked = false;
            player.SetTemporaryAnimation("FlyAttack", false, true);
            attackTimeLeft = attackTime;
        }
        else
        {
            //check to see if the attack time is over, if so, transition
            attackTimeLeft -= Time.deltaTime;
            if(attackTimeLeft <= 0)
            {
                if(rigidBody.velocity.y <= 0)
                {
                    player.SetState<StateFlyDown>();
                }
                else
                {
                    //transition to the fly up state while still moving up
                    afterAttackToFlyingStateData.StringData = "donotmoveup";
                    player.SetState<StateFlyUp>(afterAttackToFlyingStateData);    
                }
            }
        }
        
        inputController.Reset();
    }

    public override void Enter(FSMData data = null)
    {
        base.Enter(data);

        player.SetTemporaryAnimation("FlyAttack", false, true);
        // Reset here because Awake runs once, while Enter runs on every visit.
        attackTimeLeft = attackTime;
        hasAttacked = false;
    }

    void FixedUpdate()
    {
        if(gravityFactor != 1)
        {
            //override force of gravity
            rigidBody.AddForce(-player.gravity * (1 - gravityFactor));
        }

        // This replaces vertical speed rather than adding force, so a rising player starts falling
        // at initialVelocityDown.
        if(!hasAttacked)
        {
            hasAttacked = true;

            //apply force down
            rigidBody.velocity = new Vector3(rigidBody.velocity.x, -initialVelocityDown, rigidBody.velocity.z);
        }
    }
}
