namespace MelleVik.MepSystems
{
   /// <summary>
   /// Members must match the design standard names they map to, so rename both together.
   /// </summary>
   public enum CableTrayDesignType
   {
      Channel, // maps to CableTrayDesignStandard.Channel in SydeNor.Data.CableTrayDesignStandard
      Ladder   // maps to CableTrayDesignStandard.Ladder in SydeNor.Data.CableTrayDesignStandard
   }
}
