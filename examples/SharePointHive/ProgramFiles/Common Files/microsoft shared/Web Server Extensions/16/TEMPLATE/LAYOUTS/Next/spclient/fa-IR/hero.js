x.style.transform="translate(-50%,-50%)";
