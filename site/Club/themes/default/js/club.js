// club theme "default": helpers the club controls call from their markup
function AddObjEvent(obj, name, fn) {
    if (obj.addEventListener) obj.addEventListener(name, fn, false); else obj.attachEvent('on' + name, fn);
}
function openWindow(url, width, height, title) {
    window.open(url, '_blank', 'width=' + width + ',height=' + height + ',scrollbars=yes,resizable=yes');
}
