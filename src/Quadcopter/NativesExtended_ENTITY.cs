/*
 * Wraps game natives that set an entity's rotation from a quaternion and push it with forces. Each
 * force wrapper packs isStrong into bit 0 of the force type and passes the other flags straight to
 * Function.Call. APPLY_MOMENTUM_TO_ENTITY turns a momentum vector into two opposite forces at
 * opposite offsets.
 */
using System;
using GTA.Math;
using GTA.Native;

namespace Quadcopter
{
    class NativesExtended_ENTITY
    {
        //https://docs.fivem.net/natives/?_0x1B5C85A5
        public static void SET_ENTITY_QUATERNION(GTA.Entity e, Quaternion q)
        {
            Function.Call(Hash.SET_ENTITY_QUATERNION, e, q.X, q.Y, q.Z, q.W);
        }

        //https://docs.fivem.net/natives/?_0xA397F781
        public static void APPLY_FORCE_TO_ENTITY_CENTER_OF_MASS(GTA.Entity entity, Vector3 force, bool isDirRel, bool isStrong, bool isMassRel)
        {
            uint forceType = 0;

            if (isStrong)
                forceType |= 1 << 0;

            Function.Call(Hash.APPLY_FORCE_TO_ENTITY_CENTER_OF_MASS, entity, forceType, force.X, force.Y, force.Z, false, isDirRel, isMassRel,false);
        }

        //https://docs.fivem.net/natives/?_0x68F9758D
        public static void APPLY_MOMENTUM_TO_ENTITY(GTA.Entity entity, Vector3 momentum, int boneIndex, bool isStrong, bool isMassRel)
        {
            const float leverArm = 0.5f;
            Vector3 cross;
            float ls = momentum.LengthSquared();
            if (ls < 0.000000001f)
                return; /* No momentum */
            // Any vector perpendicular to the momentum works as the lever axis. When momentum lies
            // too close to X, |m×X|² = ls·sin²θ drops below √0.5·ls, so Y is used instead.
            cross = Vector3.Cross(momentum, Vector3.UnitX); /* X-axis */
            if (cross.LengthSquared() < (float)Math.Sqrt(0.5f) * ls)
                cross = Vector3.Cross(momentum, Vector3.UnitY); /* Y-axis */

            cross.Normalize();
            // Since cross is unit length and perpendicular to momentum, result has the same length
            // as momentum.
            Vector3 result = Vector3.Cross(momentum, cross);
            uint flags = 0;
            if (isStrong)
                flags |= 1 << 0;


            int forceType = (int)flags;
            bool isDirectionRel = false;
            bool ignoreUpVec = true;
            bool isForceRel = true;
            bool separation = false;
            bool useLnFrm = true;

            Vector3 force = result;
            Vector3 offset = cross * leverArm;

            // The two forces cancel, and their moments add up to the momentum. Example: momentum
            // (0,0,2) gives cross (0,1,0) and result (-2,0,0); (0,0.5,0)×(-2,0,0) plus
            // (0,-0.5,0)×(2,0,0) equals (0,0,2).
            Function.Call(Hash.APPLY_FORCE_TO_ENTITY, entity, forceType, force.X, force.Y, force.Z, offset.X, offset.Y, offset.Z, boneIndex, isDirectionRel, ignoreUpVec, isForceRel, separation, useLnFrm);
            force = -result;
            offset = cross * -leverArm;
            Function.Call(Hash.APPLY_FORCE_TO_ENTITY, entity, forceType, force.X, force.Y, force.Z, offset.X, offset.Y, offset.Z, boneIndex, isDirectionRel, ignoreUpVec, isForceRel, separation, useLnFrm);

        }
    }
}
