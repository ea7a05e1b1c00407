namespace MDTWebAPI.Entities
{
    public class ComputerAdministrators
    {
        public string AssetTag { get; set; } // AssetTag property
        public string UUID { get; set; } // UUID property
        public string SerialNumber { get; set; } // SerialNumber property
        public string MacAddress { get; set; } // MacAddress property
        public string Type { get; set; } // Type property
        public int ID { get; set; } // ID property
        public int Sequence { get; set; } // Sequence property
        public string Administrators { get; set; } // Administrators property
    }
}
