/*
 * Steps a projectile: gravity first changes vertical velocity, then that new velocity moves the
 * position.
 */
using UnityEngine;

public static class ProjectileHelper
{
	public static void UpdateProjectile(ref Vector3 position, ref Vector3 velocity, float gravity, float deltaTime)
	{
		velocity.y += gravity * deltaTime;
		position += velocity * deltaTime;
	}
}
