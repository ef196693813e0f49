using SqlFunctions;
