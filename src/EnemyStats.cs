using UnityEngine;

[CreateAssetMenu(fileName = "Enemies", menuName = "Enemies/EnemyStats")]
public class EnemyStats : ScriptableObject
{
    public float Speed;
}
