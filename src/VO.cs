namespace SolleLor
{
    public struct LineWinVO
    {
        public int line;
        public long win;
        public int from;
        public int count;
        public uint symbol;
    }

    public struct SpinVO
    {       
        public string error;
        public long balance;        
        public int lines;       
        public long bet;
        public uint[] elements;
        public LineWinVO[] wins;
        public long totalWin;
        public long scatterWin;
        public bool hasBonus;
        public long[] instantBonus;
        public int addFS;      
        public int totalFS;
        public int playedFS;
        public long winFS;
        public int linesFS;
        public long betFS;
    }

   

    public struct LoginVO
    {        
        public string uid;
        public string token;
        public long balance;
        public int level;
        public int restoreFS;        
        public int linesFS;
        public long betFS;
        public AutomatVO automatConfig;
    }

    public struct RiskVO
    {        
        public long balance;
        public long totalWin;
        public int round;
        public bool complete;
    }
}
