/*
 * Per-hero state held in PlayManager.heroTabel by heroNo; skillInfo is parsed as a
 * HeroSkillListJson string.
 */
using System;

public class HeroInfo
{

    
   public int heroNo;
   public int heroStar;
   public long heroExp;
   public String skillInfo;
}
