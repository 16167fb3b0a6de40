using UnityEngine;

public class SkillsDataBase : MonoBehaviour
{
    // per class: 3 speed skills, then 3 strength skills, then 3 special skills
    public SO_Skill[] WarriorSkills = new SO_Skill[9];
    public SO_Skill[] ArcherSkills = new SO_Skill[9];
    public SO_Skill[] WizardSkills = new SO_Skill[9];
    public SO_Skill[] HunterSkills = new SO_Skill[9];
    public SO_Skill[] BerserkerSkills = new SO_Skill[9];
    public SO_Skill[] NecromancerSkills = new SO_Skill[9];
}
