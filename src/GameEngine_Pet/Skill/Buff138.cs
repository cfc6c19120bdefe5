namespace GameEngine_Pet.Skill
{
    /// <summary>The buff of skill code 138 ("용병 전체에 스킬CD 감소"): as it is added, the skill cooldown of every pet on its holder's side is cut by cut.</summary>
    public class Buff138 : StatusLimit
    {
        public int cut;

        public override void OnAdd()
        {
            if (core == null || pet == null || cut <= 0) return;
            foreach (var p in core.GetTeam(pet.IsPlayer, pet.IsEnemy, true))
                p.IncSkillCD(-cut, true);
        }
    }
}
