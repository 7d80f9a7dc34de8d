namespace OutsideLibs { }
